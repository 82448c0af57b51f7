/*
 * Turns a structural model into the input decks of an external solver, one deck per analysis and
 * load combination. RunAnalyses walks the analyses queued for the solver and, for each matching
 * combination state, calls MakeFileDat for a single file or MakeFileDatPartition for one file per
 * group. Both writers stamp names such as MAT1, SEC1 or GrB1 onto model objects in early tables
 * and read them back in later ones, so table order matters. Loads are generated on the shared
 * model collections through PrepareModelForAnalysis before element loads are written. Progress and
 * log messages reach callers through the three public events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using System.IO;

using Microsoft.Xna.Framework;

using ModelLibrary;

using Objects;
using Objects.Material;
using Objects.Section;
using Objects.Analyses;
using Objects.ElementStates;
using Objects.ComputationalElements;
using Objects.Template;
using Objects.Loads;
using Objects.Object;

using ModelManagement;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.Load;

using UtilityLibrary;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using UtilityLibrary.IO;

using DBModelManager;

using EventLoggerAndDebug;

namespace SollaRia
{
    /// <summary>
    /// Provide access to ".dat" file: file containing the model of the structure to analyse for Bradevia
    /// </summary>
    public class InputManager
    {
        //|!----------------------------------------
        // Events

        /// <summary>
        /// The object on which the "SavingRequestEvent" occurs
        /// </summary>
        public event SavingRequestEventHandler SavingRequestEvent;
        /// <summary>
        /// Raises SavingRequestEvent only when at least one handler is attached, so a call with no
        /// subscribers does nothing instead of throwing. In the code shown, RunAnalyses is the
        /// caller and passes zero for the three count arguments, so handlers receive the executed
        /// flag and the model GDL as the values that vary.
        /// </summary>
        internal void SavingRequestEvent_RaiseEvent(bool AnalysesExecuted, int Model_GDL, int AnalysesExecutedCompleted, int AnalysesExecutedNotCompleted, int AnalysesNotExecuted)
        {
            if (SavingRequestEvent != null)
            {
                SavingRequestEvent(AnalysesExecuted, Model_GDL, AnalysesExecutedCompleted, AnalysesExecutedNotCompleted, AnalysesNotExecuted);
            }
        }

        /// <summary>
        /// Represents the method that will handle the "SavingRequestEvent" event
        /// </summary>
        /// <param name="AnalysesExecuted">Indicates if at least one analysis has bee successfully executed</param>
        public delegate void SavingRequestEventHandler(bool AnalysesExecuted, int Model_GDL, int AnalysesExecutedCompleted, int AnalysesExecutedNotCompleted, int AnalysesNotExecuted);


        /// <summary>
        /// The object on which the "LogAnalysisEvent" occurs
        /// </summary>
        public event LogAnalysisEventHandler LogAnalysisEvent;
        /// <summary>
        /// Forwards a status line to LogAnalysisEvent subscribers and does nothing when there are
        /// none. The writers call it with table names and timings. The forwarding handlers below
        /// also route messages from dbOutputManager and ModelLoadOperations through it, so one
        /// subscription receives all of them.
        /// </summary>
        internal void LogAnalysisEvent_RaiseEvent(string Val)
        {
            if (LogAnalysisEvent != null)
            {
                LogAnalysisEvent(Val);
            }
        }
        /// <summary>
        /// Represents the method that will handle the "LogAnalysisEvent" event
        /// </summary>
        /// <param name="Val">The string value that identify the status of the analysis</param>
        public delegate void LogAnalysisEventHandler(string Val);


        /// <summary>
        /// The object on which the "ProgressAnalysisEvent" occurs
        /// </summary>
        public event ProgressAnalysisEventHandler ProgressAnalysisEvent;
        /// <summary>
        /// Holds the last rounded progress value seen by ProgressAnalysisEvent_RaiseEvent. It
        /// starts at 0 and is shared by every writer and forwarded helper. A first report that
        /// rounds to 0 is therefore not raised, and a report of 0 that follows another 0 is also
        /// silent.
        /// </summary>
        double progressValPrevious = 0;
        /// <summary>
        /// Rounds the value with Math.Round and raises the event only when the rounded value
        /// differs from the previous one, which keeps per-element loops from flooding subscribers.
        /// Example: 12.4 is raised as 12, a following 12.3 is dropped, and 99.6 is raised as 100.
        /// Math.Round rounds halves to even, so 12.5 gives 12 and 13.5 gives 14. The previous value
        /// is stored even when no handler is attached. A negative value such as the -1 from the
        /// partitioned writer is raised whenever the last value was different.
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
        /// Represents the method that will handle the "ProgressAnalysisEvent" event
        /// </summary>
        /// <param name="Val">The progress value that identify the progress of the analysis</param>
        public delegate void ProgressAnalysisEventHandler(double Val);

        /// <summary>
        /// Writes the input files for every analysis that the collections mark for the solver. Each
        /// analysis is taken once from a working list. For each of its combination states, one .dat
        /// file is written in the results folder of the user file and the state is reset to be
        /// executed. The analysis is then removed from the list. After the loops,
        /// SavingRequestEvent reports whether any file was written. PathSessionDir is handed to the
        /// writers for load generation.
        /// </summary>
        public void RunAnalyses(ref Model model, string PathSessionDir, string _UserFilePathAndName, int idModello)
        {
            // The writers look restart targets up by key in this full list rather than in the
            // solver subset, so both lists are kept.
            SortedList<int, Analysis> AllAnalyses = model.Collections.Analyses;
            // Analyses is the working list of the two loops below. Each processed analysis is
            // removed from it, and the loops end when it is empty. states holds the combination
            // states to write, which CombinationsToExeute filters per analysis.
            SortedList<int, Analysis> Analyses = model.Collections.GetAnalysisForSolver();
            List<AnalysisState> states = model.Collections.GetAnalysisStateForSolver();
            SortedList<int, LoadFunction> LoadFunctions = model.Collections.LoadFunctions;

            Analysis An;
            bool AnalysesExecuted = false;

            // ruleCounter is the position inside the working list during one pass. It is reset to
            // 0 at the start of every outer pass.
            Int32 ruleCounter = 0;

            // lastAnalysisCount is the list size at the start of the previous pass. It starts at
            // 0, so the first pass with a non-empty list does not break.
            Int32 lastAnalysisCount = 0;

            while (Analyses.Count > 0)
            {
                ruleCounter = 0;
                // controllo anello aperto
                if (lastAnalysisCount == Analyses.Count)
                {
                    break;
                }
                // Storing the size lets the next pass compare and break out when a pass removed
                // nothing, which stops the outer loop from spinning without progress.
                lastAnalysisCount = Analyses.Count;
                // ----

                while (ruleCounter < Analyses.Count)
                {
                    // The counter advances while each processed analysis is removed, so one pass
                    // takes every other remaining entry. Example with keys A, B, C: the pass takes
                    // A at index 0 and removes it, then takes C at index 1 of [B, C] and removes
                    // it. Index 2 is past the one entry left, so the pass ends and the next outer
                    // pass takes B. Each analysis is still written once, but the order is A, C, B
                    // rather than key order.
                    An = Analyses[Analyses.Keys[ruleCounter++]];

                    // Only states whose Key equals the analysis key are written. An analysis with
                    // no matching state writes no file and leaves AnalysesExecuted unchanged, but
                    // it is still removed from the working list below.
                    foreach (AnalysisState state in CombinationsToExeute(states, An))
                    {
                        Int32 Combination = state.Combination;

                        // Start time of this combination, used only for the elapsed-time message
                        // after the writer returns.
                        DateTime Inizio = DateTime.Now;

                        LogAnalysisEvent_RaiseEvent(" ");
                        LogAnalysisEvent_RaiseEvent("#######################################################");
                        LogAnalysisEvent_RaiseEvent("Start analysis: " + An.Name + " combination: " + Combination.ToString());
                        // Reports 0 at the start of each combination. Because
                        // ProgressAnalysisEvent_RaiseEvent drops repeats, this is raised only if
                        // the last reported value was not already 0.
                        ProgressAnalysisEvent_RaiseEvent(0);

                        // ----------------

                        dbOutputManager.LogAnalysisEvent += new dbOutputManager.LogAnalysisEventHandler(dbOutputManager_LogAnalysisEvent);
                        // Both events of dbOutputManager are subscribed through the type and
                        // routed to this instance's LogAnalysisEvent and ProgressAnalysisEvent, so
                        // subscribers of this class also see that helper's messages. The
                        // subscription is made inside the combination loop, before the writer
                        // runs.
                        dbOutputManager.ProgressAnalysisEvent += new dbOutputManager.ProgressAnalysisEventHandler(dbOutputManager_ProgressAnalysisEvent);

                        // Cartella dell'analisi
                        // -----------------------------

                        string strFileName = Path.Combine(MVCManager.CreateResultsDirectory(_UserFilePathAndName), Helper.AnalysisFileName(An.Name, Combination) + ".dat");

                        // UsePartitionModeling chooses the writer. The partitioned writer uses
                        // strFileName for the main group and derives child file names from it with
                        // a #001, #002 suffix. The plain writer writes everything into
                        // strFileName. Both receive the full analysis list, the load functions,
                        // the combination and the session directory.
                        if (An.UsePartitionModeling)
                        {
                            MakeFileDatPartition(model, AllAnalyses, LoadFunctions, An, Combination, PathSessionDir, strFileName);

                        }
                        else
                        {
                            MakeFileDat(model, AllAnalyses, LoadFunctions, An, Combination, PathSessionDir, strFileName);

                        }

                        // Ripulisce lo stato dell'elemento STATS
                        An.States[Combination].Step = 0;
                        // After the file is written, the combination's state is reset to step 0
                        // and NotExecutedToBeExecute, marking it as waiting to run from the start.
                        // An.States is indexed by the combination key, so that key has to exist in
                        // the analysis's own states as well as in the solver state list.
                        An.States[Combination].State = AnalysisStateEnum.NotExecutedToBeExecute;

                        // The message uses the Minutes and Seconds components of the TimeSpan. For
                        // example, a write taking 125 seconds is logged as 2 min 5 sec.
                        TimeSpan Elapsed = DateTime.Now.Subtract(Inizio);

                        LogAnalysisEvent_RaiseEvent("Analysis [" + An.Name + ", combination " + Combination.ToString() + "] executed in " +
                            Elapsed.Minutes.ToString() + " min " +
                            Elapsed.Seconds.ToString() + " sec");

                        // Set as soon as one combination of any analysis has been written. Nothing
                        // in this method sets it back to false.
                        AnalysesExecuted = true;
                    }

                    // The key is found again from the analysis object because ruleCounter has
                    // already moved past An's position. IndexOfValue locates An with the default
                    // equality comparer of Analysis, and Keys maps that index back to the key.
                    // Remove then shrinks the list, which is what lets both loops terminate.
                    int ruleId = Analyses.IndexOfValue(An);
                    ruleId = Analyses.Keys[ruleId];
                    Analyses.Remove(ruleId);
                }
            }

            // Raised once after all analyses, with the executed flag, the model GDL value and zero
            // for the three analysis counts.
            SavingRequestEvent_RaiseEvent(AnalysesExecuted, model.GDL, 0, 0, 0);
        }

        /// <summary>
        /// Forwards progress from dbOutputManager through the rounding and de-duplication of
        /// ProgressAnalysisEvent_RaiseEvent.
        /// </summary>
        private void dbOutputManager_ProgressAnalysisEvent(double val)
        {
            ProgressAnalysisEvent_RaiseEvent(val);
        }

        /// <summary>
        /// Forwards a dbOutputManager log line unchanged to LogAnalysisEvent subscribers.
        /// </summary>
        private void dbOutputManager_LogAnalysisEvent(string val)
        {
            LogAnalysisEvent_RaiseEvent(val);
        }

        /// <summary>
        /// Returns the combination states that belong to An, matched by state Key against the
        /// analysis key. Cast has no effect on a list already typed as AnalysisState. ToList builds
        /// a separate list, so the foreach in RunAnalyses iterates a snapshot. An empty result
        /// means the analysis produces no file.
        /// </summary>
        private List<AnalysisState> CombinationsToExeute(List<AnalysisState> states, Analysis An)
        {
            return states.Cast<AnalysisState>().Where(x => x.Key == An.Key).ToList();
        }

        /// <summary>
        /// Connects to the VPN (Virtual Private Network)
        /// </summary>
        private void ConnectToVPN()
        {
            Process.Start("rasdial.exe", "VPNConnectionName VPNUsername VPNPassword");
        }

        // UTILITY

        #region scrivi file DAT classico

        public void MakeFileDat(Model model, SortedList<Int32, Analysis> AllAnalyses, SortedList<Int32, LoadFunction> LoadFunctions, Analysis An, Int32 Combination, String PathSessionDir, String filename)
        {
            // MakeFileDat writes one complete input deck for analysis An and one combination into
            // filename. The blocks come in this order: analysis kind, materials, sections, restart
            // chain and load generation, groups, nodes, connectivity, restraints, dynamic data,
            // applied loads, phases and solver settings. Later blocks read names that earlier
            // blocks stamp on model objects (NameBradevia, GroupNameBradevia), so this order must
            // be kept. The writer is disposed in finally, including when the Modal branch returns
            // early or a block throws.
            LogAnalysisEvent_RaiseEvent("Writing file: " + Path.GetFileName(filename));

            // Defaults for the accelerogram outputs. WriteAccelerogrammi is called only in the
            // dynamic and buckling branch. For static and modal kinds, start_time therefore stays
            // null and Ax, Ay and Az stay false, so restrainBradevia receives false for all three
            // directions.
            double? start_time = null;
            string fileAccX = "";
            string fileAccY = "";
            string fileAccZ = "";
            Int32 len = 0;
            Boolean Ax = false;
            Boolean Ay = false;
            Boolean Az = false;

            // append is false, so an existing file with the same name is overwritten.
            StreamWriter sw = new StreamWriter(filename, false);

            try
            {
                sw.WriteLine("# ==================================");
                sw.WriteLine("# Analysis definition");
                sw.WriteLine("# ==================================");
                sw.WriteLine("#");


                // StaticLinear and StaticNonLinear write the same statics header; they differ
                // later in the load kind and the phases block. BucklingBranchSwitchingBradevia
                // shares the dynamics header and damping parameters with DynamicNonLinear. A kind
                // not listed here writes no analysis line.
                switch (An.AnalysisTypeEnum)
                {
                    case TypeAnalysisEnum.StaticLinear:
                        sw.WriteLine("analysis 3d.full statics");
                        break;
                    case TypeAnalysisEnum.StaticNonLinear:
                        sw.WriteLine("analysis 3d.full statics");
                        break;
                    case TypeAnalysisEnum.BucklingBranchSwitchingBradevia:
                    case TypeAnalysisEnum.DynamicNonLinear:
                        sw.WriteLine("analysis 3d.full dynamics");
                        sw.WriteLine("default.parameters");
                        sw.WriteLine("mass.damping.parameter = " + ConvPure(An.BradeviaMassDampingParameter));
                        sw.WriteLine("stiffness.damping.parameter = " + ConvPure(An.BradeviaStiffDampingParameter));
                        // WriteAccelerogrammi writes record rows only for DynamicNonLinear. For
                        // BucklingBranchSwitchingBradevia it returns zero lengths, false flags and
                        // a null start_time.
                        WriteAccelerogrammi(model, An, filename, out Ax, out Ay, out Az, out fileAccX, out fileAccY, out fileAccZ, out len, out start_time);
                        break;
                    case TypeAnalysisEnum.Modal:
                        sw.WriteLine("analysis 3d.full eigenvalue");
                        break;
                }

                sw.WriteLine("#");
                sw.WriteLine("# ==================================");
                sw.WriteLine("# Materials");
                sw.WriteLine("# ==================================");
                sw.WriteLine("materials");
                sw.WriteLine("mat.name model properties");

                Int32 countMat = 0;
                // c serves as the loop bound of every table below and is reassigned before each
                // loop.
                Int32 c = model.Collections.Templates.Count;
                // Materials get sequential names MAT1, MAT2 and so on, in template order. Sections
                // written below look these NameBradevia values up, so materials must be numbered
                // before sections.
                for (int id = 0; id < c; id++)
                {
                    TemplateBase g = model.Collections.Templates.ElementAt(id).Value;

                    // In this non-partitioned writer only steel and concrete are emitted. An
                    // ElasticIsotropicMaterial keeps its previous NameBradevia, while the
                    // partitioned writer names it "beth".
                    if (PurposeTypeManager.SamePurposeTypeGroup(g.PurposeType, PurposeTypeEnum.MasonryMaterial))
                    {
                        // Steel becomes an stl1 record with E, the yield value and MuTraction.
                        // With ElasticTraz set, fydTraz is multiplied by 1000 before the stress
                        // conversion; otherwise it is converted as stored. For example, fydTraz
                        // 0.35 turns into 350 in the first case and stays 0.35 in the second,
                        // before unit conversion.
                        if (g.PurposeType == PurposeTypeEnum.SteelMaterial)
                        {
                            SteelMaterial mat = g as Objects.Material.SteelMaterial;

                            countMat++;
                            mat.NameBradevia = "MAT" + countMat.ToString();
                            sw.WriteLine("#" + mat.NameBradevia + " = " + mat.Name);
                            if (mat.ElasticTraz == true)
                            {
                                sw.WriteLine(mat.NameBradevia + " stl1 " + ConvTension(mat.E) + " " + ConvTension(mat.fydTraz * 1000) + " " + ConvPure(mat.MuTraction));
                            }
                            else
                            {
                                sw.WriteLine(mat.NameBradevia + " stl1 " + ConvTension(mat.E) + " " + ConvTension((float)(mat.fydTraz)) + " " + ConvPure(mat.MuTraction));
                            }
                        }
                        // Concrete is named in the same MAT sequence as steel. A ConstitutiveLaw
                        // other than BradeviaCon1 or BradeviaCon11 still gets a MAT name and a
                        // comment line, but no property record.
                        if (g.PurposeType == PurposeTypeEnum.ConcreteMaterial)
                        {
                            ConcreteMaterial mat = g as Objects.Material.ConcreteMaterial;

                            countMat++;
                            mat.NameBradevia = "MAT" + countMat.ToString();
                            sw.WriteLine("#" + mat.NameBradevia + " = " + mat.Name);

                            if (mat.ConstitutiveLaw == ConstitutiveLawConcreteEnum.BradeviaCon1)
                            {
                                // A con1 record holds seven values converted as stresses and Alpha
                                // written as a pure number, all on one line.
                                sw.WriteLine(mat.NameBradevia + " con1 " + ConvTension(mat.Ec1) + " " + ConvTension(mat.fc1) + " " + ConvTension(mat.Ec2) + " " + ConvTension(mat.fc2) + " " + ConvTension(mat.Et1) + " " + ConvTension(mat.ft) + " " + ConvTension(mat.Et2) + " " + ConvPure(mat.Alpha));
                            }
                            else if (mat.ConstitutiveLaw == ConstitutiveLawConcreteEnum.BradeviaCon11)
                            {
                                // A con11 record spreads over seven lines, and each of the first
                                // six ends in & so the record carries on to the next line. Only
                                // the first value on each of those six lines goes through a
                                // converter. The _r2 and _T1 to _T3 values are appended with their
                                // default string conversion.
                                sw.WriteLine(mat.NameBradevia + " con11 " + ConvTension(mat.E) + " " + mat.E_r2 + " " + mat.E_T1 + " " + mat.E_T2 + " " + mat.E_T3 + " &");
                                sw.WriteLine(ConvPure(mat.Poisson) + " " + mat.Poisson_r2 + " " + mat.Poisson_T1 + " " + mat.Poisson_T2 + " " + mat.Poisson_T3 + " &");
                                sw.WriteLine(ConvTension(mat.ft) + " " + mat.ft_r2 + " " + mat.ft_T1 + " " + mat.ft_T2 + " " + mat.ft_T3 + " &");
                                sw.WriteLine(ConvTension(mat.a) + " " + mat.a_r2 + " " + mat.a_T1 + " " + mat.a_T2 + " " + mat.a_T3 + " &");
                                sw.WriteLine(ConvTension(mat.EpsTh) + " " + mat.EpsTh_r2 + " " + mat.EpsTh_T1 + " " + mat.EpsTh_T2 + " " + mat.EpsTh_T3 + " &");
                                sw.WriteLine(ConvTension(mat.fc) + " " + mat.fc_r2 + " " + mat.fc_T1 + " " + mat.fc_T2 + " " + mat.fc_T3 + " &");
                                sw.WriteLine(ConvPure(mat.Sc) + " " + ConvPure(mat.Rc) + " " + ConvPure(mat.Mc) + " " + ConvPure(mat.Bc) + " " + ConvPure(mat.Bs) + " " + ConvPure(mat.PhiS) + " " + ConvPure(mat.GammaS) + "");
                            }
                        }
                    }
                }


                sw.WriteLine("# ==================================");
                sw.WriteLine("# Sections");
                sw.WriteLine("# ==================================");
                sw.WriteLine("#");
                sw.WriteLine("sections");
                sw.WriteLine("sec.name type mat.name dimensions");

                // Section names restart at SEC1 and count only the sections actually written.
                Int32 countSec = 0;
                c = model.Collections.Templates.Count;
                for (int id = 0; id < c; id++)
                {

                    TemplateBase g = model.Collections.Templates.ElementAt(id).Value;

                    switch (g.PurposeType)
                    {
                        case PurposeTypeEnum.RectangularSection:
                            // continue here applies to the enclosing for loop, so an unused
                            // rectangular section gets neither a SEC name nor a line. Example:
                            // templates in the order used rectangle, unused rectangle, used slab
                            // section produce SEC1 and SEC2.
                            if (FrameOperations.CatchIfTemplateIsUsed(g, model.Collections) == false)
                                continue;

                            RectangularSectionTemplate section1 = g as RectangularSectionTemplate;

                            countSec++;
                            section1.NameBradevia = "SEC" + countSec.ToString();

                            sw.WriteLine("#" + section1.NameBradevia + " = " + section1.Name);
                            if (section1.IsReinforced == true)
                            {
                                // The three material keys must point at templates already named in
                                // the material loop above. Otherwise NameBradevia holds whatever an
                                // earlier run left in it.
                                sw.WriteLine(section1.NameBradevia + " rcts " + model.Collections.Templates[section1.ReinforcementMaterialKey].NameBradevia + " "
                                                                                                + model.Collections.Templates[section1.UnconfinedMaterialKey].NameBradevia + " "
                                                                                                + model.Collections.Templates[section1.ConfinedMaterialKey].NameBradevia + " "
                                                                                                + ConvLen(section1.Df) + " "
                                                                                                + ConvLen(section1.Dw) + " "
                                                                                                + ConvLen(section1.df) + " "
                                                                                                + ConvLen(section1.dw) + " "
                                                                                                + ConvLen(section1.Bf) + " "
                                                                                                + ConvLen(section1.Bw) + " "
                                                                                                + ConvLen(section1.bf) + " "
                                                                                                + ConvLen(section1.bw) + " "
                                                                                                + section1.ReinforcementInfo(unit));
                            }
                            else
                            {
                                // An unreinforced rectangular section is an rss record with one
                                // material name and the B and H dimensions.
                                sw.WriteLine(section1.NameBradevia + " rss "
                                                                + model.Collections.Templates[section1.MaterialKey].NameBradevia + " "
                                                                  + ConvLen(section1.B) + " " + ConvLen(section1.H));
                            }
                            break;
                        case PurposeTypeEnum.SlabCompositeSection:
                            // Slab sections are written only when some slab uses them, which has
                            // the same effect on numbering as the rectangular test above. The cslb
                            // record lists four material names, then twelve dimensions. R is
                            // divided by 10 before being converted as a length, and the four T
                            // values come from the Tx1, Ty1, Tx2 and Ty2 methods.
                            if (Slab.CatchIfTemplateIsUsed(g, model.Collections) == true)
                            {
                                SlabCompositeSectionTemplate section2 = g as SlabCompositeSectionTemplate;
                                countSec++;
                                section2.NameBradevia = "SEC" + countSec.ToString();

                                sw.WriteLine("#" + section2.NameBradevia + " = " + section2.Name);
                                sw.WriteLine(section2.NameBradevia + " cslb " + model.Collections.Templates[section2.DeckParallelMaterialKey].NameBradevia + " "
                                                                                                + model.Collections.Templates[section2.DeckOrthoMaterialKey].NameBradevia + " "
                                                                                                + model.Collections.Templates[section2.ReinforcementMaterialKey].NameBradevia + " "
                                                                                                + model.Collections.Templates[section2.MaterialKey].NameBradevia + " "
                                                                                                + ConvLen(section2.T) + " "
                                                                                                + ConvLen(section2.H) + " "
                                                                                                + ConvLen(section2.R / 10) + " "
                                                                                                + ConvLen(section2.Td) + " "
                                                                                                + ConvLen(section2.Tx1()) + " "
                                                                                                + ConvLen(section2.Dx1) + " "
                                                                                                + ConvLen(section2.Ty1()) + " "
                                                                                                + ConvLen(section2.Dy1) + " "
                                                                                                + ConvLen(section2.Tx2()) + " "
                                                                                                + ConvLen(section2.Dx2) + " "
                                                                                                + ConvLen(section2.Ty2()) + " "
                                                                                                + ConvLen(section2.Dy2));
                            }
                            break;
                    }
                }

                // Builds the restart chain from An back through InitialAnalysisKey until a key of
                // 0 or less. Entry 0 is An with the requested combination; each further entry is
                // the analysis the previous one restarts from. Example: An (key 5, combination 2)
                // restarts from key 3, whose states are 1 and 4, so entry (3, 1) is added. If key
                // 3 has InitialAnalysisKey 0, the chain ends with two entries.
                Int32 analysisRestartId = An.InitialAnalysisKey;
                List<AnalysisReference> analysisSequence = new List<AnalysisReference>();
                analysisSequence.Add(new AnalysisReference(An.Key, Combination));

                while (analysisRestartId > 0)
                {
                    Analysis analysisRestart = AllAnalyses[analysisRestartId];
                    // The restart keeps the same combination if that analysis has it, else it
                    // takes the key of its first state. First throws when the restart analysis has
                    // no states, and the AllAnalyses indexer throws for a key the list does not
                    // hold.
                    Int32 combinationRestart = (analysisRestart.States.ContainsKey(Combination) == true ? Combination : analysisRestart.States.First().Key);
                    analysisSequence.Add(new AnalysisReference(analysisRestartId, combinationRestart));
                    analysisRestartId = analysisRestart.InitialAnalysisKey;
                }

                // A chain with more than one restart is only reported: an error and the sequence,
                // from the root down to An, go to the logger. The deck is still written with the
                // whole chain.
                if (analysisSequence.Count > 2)
                {
                    Logger.Log("Unable to run analysis " + An.Name + " (" + Combination + ") because restart from more than one analysis. ", DebugLevel.Error);
                    Logger.Log("Restart sequence of the analysis: " + An.Name + " (" + Combination + ")", DebugLevel.Info);
                    Int32 counter = 1;
                    // Walks the chain backwards, so the log numbers the root analysis 1 and An
                    // last.
                    for (int ctr = analysisSequence.Count - 1; ctr >= 0; ctr--)
                    {
                        Int32 analysisId = analysisSequence[ctr].AnalysisKey;
                        Int32 combinationId = analysisSequence[ctr].CombinationKey;
                        Analysis analysisRestart = AllAnalyses[analysisId];
                        Logger.Log(counter + ") Analyses: " + analysisRestart.Name + " (" + combinationId + ")", DebugLevel.Info);
                        counter++;
                    }
                }


                // For these kinds, the loads of An's own combination are generated now, before the
                // group tables, because the linear mass rows below derive mass from the frame
                // loads Qx1, Qy1 and Qz1. Static kinds get their loads later, one chain step at a
                // time, in the applied loading block.
                switch (An.AnalysisTypeEnum)
                {
                    case TypeAnalysisEnum.BucklingBranchSwitchingBradevia:
                    case TypeAnalysisEnum.DynamicNonLinear:
                    case TypeAnalysisEnum.Modal:
                        Int32 analysisId = analysisSequence[0].AnalysisKey;
                        Int32 combinationId = analysisSequence[0].CombinationKey;
                        Analysis analysisPushOver = AllAnalyses[analysisId];
                        // Generazione dei carichi
                        ModelLoadOperations.GenerateLoadsForPushOverAnalysis(model.Collections, analysisPushOver, combinationId, false);
                        break;
                }

                // GroupNames holds the lookup keys of the groups already written for one element
                // kind. It is cleared before the mass, link and slab groups, so each kind numbers
                // its groups from 1 with its own prefix.
                List<string> GroupNames = new List<string>();
                string GroupHeadTable = "";
                String GroupNameProperties = null;


                sw.WriteLine("# ==================================");
                sw.WriteLine("# Groups");
                sw.WriteLine("# ==================================");
                sw.WriteLine("#");
                sw.WriteLine("groups");


                c = model.Collections.Frames.Count;
                for (int iFrame = 0; iFrame < c; iFrame++)
                {
                    // Frame groups are assigned in collection order. Each frame's GroupNameBradevia
                    // is overwritten here and read back by the connectivity section, so the groups
                    // must be written before connectivity.
                    Frame fr = model.Collections.Frames.Collection.ElementAt(iFrame).Value.GetAs<Frame>();
                    Frame frame = fr;
                    // The frame's section template is expected to be a FrameSectionTemplateBase.
                    // Its NameBradevia was set by the section loop above, so the group rows
                    // reference SEC names that are valid in this file.
                    FrameSectionTemplateBase SectionFr = model.Collections.Templates[fr.SectionTemplateKey] as FrameSectionTemplateBase;
                    string SectionName = SectionFr.NameBradevia;

                    // Each beam type has its own column header and row. cbp3 appends the section's
                    // monitoring points, qph3 appends the frame's AutoSubdivisionBradevia, and
                    // qel3 writes only the section name. A frame with any other TypeBradevia gets
                    // no group here and keeps the GroupNameBradevia it had before, which the
                    // connectivity block then writes.
                    switch (fr.TypeBradevia)
                    {
                        case typeBeamBradeviaEnum.cbp3:
                            GroupNameProperties = "grp.name sec.name monitoring.point";
                            GroupHeadTable = SectionName + " " + SectionFr.GetMonitoringPoints();
                            // SetGroupNameBeam writes its third argument as the column header and
                            // uses its fourth as the row text and lookup key, so these calls pass
                            // the header string third and the row fourth.
                            SetGroupNameBeam(ref GroupNames, ref frame, GroupNameProperties, GroupHeadTable, sw);
                            break;
                        case typeBeamBradeviaEnum.qel3:
                            GroupNameProperties = "grp.name sec.name";
                            GroupHeadTable = SectionName;
                            SetGroupNameBeam(ref GroupNames, ref frame, GroupNameProperties, GroupHeadTable, sw);
                            break;
                        case typeBeamBradeviaEnum.qph3:
                            GroupNameProperties = "grp.name sec.name subdivision";
                            GroupHeadTable = SectionName + " " + fr.AutoSubdivisionBradevia;
                            SetGroupNameBeam(ref GroupNames, ref frame, GroupNameProperties, GroupHeadTable, sw);
                            break;
                    }
                }


                // Mass groups are written only for DynamicNonLinear and Modal. Each frame gets a
                // cbm3 group named GrLM plus a number, and frames with equal mass text share one
                // group.
                if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear || An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                {
                    GroupNameProperties = "grp.name   mass";
                    GroupNames.Clear();
                    c = model.Collections.Frames.Count;
                    for (int i = 0; i < c; i++)
                    {
                        // Progress runs from 0 towards 100 over the frames and is rounded and
                        // de-duplicated by the raise method.
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);

                        Frame fr = model.Collections.Frames.Collection.ElementAt(i).Value.GetAs<Frame>();
                        Frame frame = fr;
                        FrameSectionTemplateBase SectionFr = model.Collections.Templates[fr.SectionTemplateKey] as FrameSectionTemplateBase;
                        Double A = SectionFr.GetA();
                        MaterialBase MatFr = model.Collections.Templates[SectionFr.GetMaterialKey()] as MaterialBase;

                        double press = 0; // N/cm

                        Vector3 force = new Vector3(Convert.ToSingle(fr.Qx1), Convert.ToSingle(fr.Qy1), Convert.ToSingle(fr.Qz1));
                        // Mass per length comes from the frame load when its vector is non-zero,
                        // otherwise from unit weight times area. Worked numbers: a load vector of
                        // length 981.6 gives 981.6 / 981.6 = 1, then 10 after the multiply. With
                        // no load, gamma times A equal to 98.16 gives 10 × 98.16 / 981.6 = 1.
                        if (force.Length() > 0)
                        {
                            // kg/m
                            press = force.Length() / 981.6f; // N --> cm²
                            press *= 10;
                        }
                        else
                        {
                            press = 10 * MatFr.GetGamma() * A / 981.6; // N/cm --> kg/m
                        }


                        // The E6 format gives six decimals and an exponent, so 1 becomes
                        // 1.000000E+000. Replacing commas keeps a dot as the decimal separator in
                        // any culture. Frames whose text matches exactly share a mass group.
                        GroupHeadTable = press.ToString("E6").Replace(',', '.');
                        SetGroupNameLinearMass(ref GroupNames, ref frame, GroupNameProperties, GroupHeadTable, sw);
                    }
                }


                GroupNameProperties = "grp.name       stiffness.parameters";
                GroupNames.Clear();
                // Link groups are keyed by LinkType plus the GetProperties text. Each new
                // combination gets the next GrL name and is written under a new type.of.element
                // line whenever its link type differs from that of the last group added.
                c = model.Collections.Links.Count;
                for (int id = 0; id < c; id++)
                {
                    var kv = model.Collections.Links.Collection.ElementAt(id);
                    var lnk = kv.Value.GetAs<Link>();
                    GroupHeadTable = lnk.GetProperties();
                    SetGroupNameLink(ref GroupNames, ref lnk, GroupNameProperties, GroupHeadTable, sw);
                }


                GroupNameProperties = "grp.name    sec.name    type    gauss.points    density    options";
                GroupNames.Clear();
                c = model.Collections.Slabs.Count;
                for (int iElemento = 0; iElemento < c; iElemento++)
                {
                    var kv = model.Collections.Slabs.Collection.ElementAt(iElemento);
                    Slab slab = kv.Value.GetAs<Slab>();
                    // The slab's section must be a SlabCompositeSectionTemplate. Its MaterialKey
                    // supplies the unit weight for the density when the slab carries no load.
                    SlabCompositeSectionTemplate sec = model.Collections.Templates[slab.SectionKey] as SlabCompositeSectionTemplate;
                    MaterialBase Mat2 = model.Collections.Templates[sec.MaterialKey] as MaterialBase;

                    ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(iElemento) / c) * 100);

                    float press = 0; // kg/m

                    Vector3 surfaceForce = new Vector3(Convert.ToSingle(slab.Qx), Convert.ToSingle(slab.Qy), Convert.ToSingle(slab.Qz));
                    // Density comes from the surface load when it is non-zero: the load is rotated
                    // to global axes and its length divided by the total thickness H + T times
                    // 981.6. Otherwise it comes from the unit weight alone. Example: no load and
                    // unit weight 981.6 gives 1; a rotated load of length 981.6 with H + T = 10
                    // gives 0.1.
                    if (surfaceForce.Length() > 0)
                    {
                        // kg/m
                        surfaceForce = slab.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(surfaceForce);
                        press = surfaceForce.Length() / ((sec.H + sec.T) * 981.6f); // N --> cm²
                    }
                    else
                    {
                        press = Convert.ToSingle(Mat2.GetGamma() / 981.6); // N/cm --> kg/m
                    }

                    var element = slab;


                    // The slab group row holds the section name, the cross-section text, the three
                    // Gauss point counts, the density in exponent format and the slab's
                    // BradeviaType option, matching the column header. Slabs with identical rows
                    // share one Slb group.
                    GroupHeadTable = sec.NameBradevia + " " + slab.GetCrossSection() + " " +
                                                        ConvPure(slab.GaussX) + " " + ConvPure(slab.GaussY) + " " + ConvPure(slab.GaussZ) + " " +
                                                        ConvDensity(press) + " " +
                                                        slab.BradeviaType;
                    SetGroupNameSlabs(ref GroupNames, ref element, GroupNameProperties, GroupHeadTable, sw);
                }


                sw.WriteLine("# ==================================");
                sw.WriteLine("# Structural nodes");
                sw.WriteLine("# ==================================");
                sw.WriteLine("#");
                sw.WriteLine("structural");
                sw.WriteLine("nod.n x y z");

                // Structural nodes are the computational nodes. Each row uses the underlying Node
                // key and its coordinates passed through ConvLen. These keys are the node names
                // used by the connectivity, restraint and load rows.
                c = model.Collections.NodeC.Count;
                for (int id = 0; id < c; id++)
                {
                    NodeC nc = model.Collections.NodeC.Collection.ElementAt(id).Value.GetAs<NodeC>();
                    Node nd = (model.Collections.Nodes.Get(nc.NodeKey)).GetAs<Node>();

                    sw.WriteLine(nd.Key + " " + ConvLen(nd.X) + " " + ConvLen(nd.Y) + " " + ConvLen(nd.Z));
                    // Each row is flushed at once, so the file on disk keeps every row written
                    // before an exception in a later row.
                    sw.Flush();
                    ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(id) / c) * 100);
                }

                sw.WriteLine("# ==================================");
                sw.WriteLine("# Non structural nodes");
                sw.WriteLine("# ==================================");
                sw.WriteLine("#");
                sw.WriteLine("non.structural  ");
                sw.WriteLine("nod.name x y z");

                // Each frame gets one orientation point: its first node's position plus the
                // frame's ReferenceSystemE2 vector. The point is named by
                // NodeNonStructuralNameBradevia and referenced again as the last field of the
                // frame's connectivity row. Example: a node at (0, 0, 0) with E2 = (0, 1, 0) gives
                // an orientation point at (0, 1, 0) before length conversion.
                c = model.Collections.Frames.Collection.Count;
                for (int id = 0; id < c; id++)
                {
                    var kv = model.Collections.Frames.Collection.ElementAt(id);
                    Frame fr = kv.Value.GetAs<Frame>();

                    Node nd = (model.Collections.Nodes.Get(fr.NodeKey1)).GetAs<Node>();

                    // inv for verify
                    Vector3 p = nd.Point + fr.ReferenceSystemE2;

                    sw.WriteLine(fr.NodeNonStructuralNameBradevia() + " " + ConvLen(p.X) + " " + ConvLen(p.Y) + " " + ConvLen(p.Z));
                    sw.Flush();
                    ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(id) / c) * 100);
                }

                // Links get orientation points the same way, from their first node and their own
                // ReferenceSystemE2, named by the link's NodeNonStructuralNameBradevia.
                c = model.Collections.Links.Count;
                for (int id = 0; id < c; id++)
                {
                    var kv = model.Collections.Links.Collection.ElementAt(id);
                    var lnk = kv.Value.GetAs<Link>();

                    Node nd = (model.Collections.Nodes.Get(lnk.NodeKey1)).GetAs<Node>();

                    // inv for verify
                    Vector3 p = nd.Point + lnk.ReferenceSystemE2;

                    sw.WriteLine(lnk.NodeNonStructuralNameBradevia() + " " + ConvLen(p.X) + " " + ConvLen(p.Y) + " " + ConvLen(p.Z));
                    sw.Flush();
                    ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(id) / c) * 100);
                }


                sw.WriteLine("# ==================================");
                sw.WriteLine("# ELEMENT.CONNECTIVITY");
                sw.WriteLine("# ==================================");
                sw.WriteLine("#");
                sw.WriteLine("element.connectivity");
                sw.WriteLine("elm.name grp.name nod.name");
                sw.WriteLine("#");


                // Frame rows hold F plus the frame key, the group name stamped by the groups
                // block, the two node keys and the orientation point name. A model with no frames
                // writes no frame or mass rows.
                if (model.Collections.Frames.Count > 0)
                {
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# FRAME ELEMENT.CONNECTIVITY");
                    sw.WriteLine("# ==================================");

                    c = model.Collections.Frames.Count;
                    for (int id = 0; id < c; id++)
                    {
                        var kv = model.Collections.Frames.Collection.ElementAt(id);
                        Frame fr = kv.Value.GetAs<Frame>();

                        sw.WriteLine("F" + fr.Key + " " +
                                            fr.GroupNameBradevia + " " +
                                            fr.NodeKey1 + " " + fr.NodeKey2 + " " +
                                            fr.NodeNonStructuralNameBradevia());


                        sw.Flush();
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(id) / c) * 100);
                    }

                    // Mass elements reuse the frame key with an M prefix and the GrLM group set
                    // above. They have no orientation point.
                    if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear || An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                    {
                        sw.WriteLine("# ==================================");
                        sw.WriteLine("# LINEAR MASS ELEMENT.CONNECTIVITY");
                        sw.WriteLine("# ==================================");

                        c = model.Collections.Frames.Count;
                        for (int id = 0; id < c; id++)
                        {
                            var kv = model.Collections.Frames.Collection.ElementAt(id);
                            Frame fr = kv.Value.GetAs<Frame>();


                            sw.WriteLine("M" + fr.Key + " " +
                                                fr.GroupNameLinearMassBradevia + " " +
                                                fr.NodeKey1 + " " + fr.NodeKey2);


                            sw.Flush();
                            ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(id) / c) * 100);
                        }
                    }

                }

                // Link rows hold the Lk prefix, the link's group, its two nodes and its
                // orientation point.
                if (model.Collections.Links.Count > 0)
                {
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# LINK ELEMENT.CONNECTIVITY");
                    sw.WriteLine("# ==================================");

                    c = model.Collections.Links.Count;
                    for (int id = 0; id < c; id++)
                    {
                        var kv = model.Collections.Links.Collection.ElementAt(id);
                        var elem = kv.Value.GetAs<Link>();


                        sw.WriteLine("Lk" + elem.Key + " " +
                                            elem.GroupNameBradevia + " " +
                                            elem.NodeKey1 + " " + elem.NodeKey2 + " " +
                                            elem.NodeNonStructuralNameBradevia());


                        sw.Flush();
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(id) / c) * 100);
                    }
                }

                // Slab rows hold the SL prefix and the first four entries of NodeKeys, so each
                // slab must hold at least four node keys.
                if (model.Collections.Slabs.Count > 0)
                {
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# SLAB ELEMENT.CONNECTIVITY");
                    sw.WriteLine("# ==================================");

                    c = model.Collections.Slabs.Count;
                    for (int id = 0; id < c; id++)
                    {
                        var kv = model.Collections.Slabs.Collection.ElementAt(id);
                        Slab elem = kv.Value.GetAs<Slab>();

                        sw.WriteLine("SL" + elem.Key + " " +
                                            elem.GroupNameBradevia + " " +
                                            elem.NodeKeys[0] + " " + elem.NodeKeys[1] + " " + elem.NodeKeys[2] + " " + elem.NodeKeys[3]);


                        sw.Flush();
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(id) / c) * 100);
                    }
                }


                // Only node-type restraints produce a row; restrainBradevia builds the direction
                // text from the restraint and the three excitation flags. The progress counter
                // still advances for skipped restraints.
                if (model.Collections.Restraints.Count > 0)
                {
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# RESTRAINTS ELEMENT.CONNECTIVITY");
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("restraints");
                    sw.WriteLine("nod.name direction");

                    c = model.Collections.Restraints.Count;
                    for (int id = 0; id < c; id++)
                    {
                        var kv = model.Collections.Restraints.Collection.ElementAt(id);
                        Restraint sup = kv.Value.GetAs<Restraint>();
                        // Only node-type restraints are written. The Ax/Ay/Az flags let
                        // restrainBradevia take the excited directions into account.
                        if (sup.Type == TypeRestraintEnum.Node)
                        {
                            sw.WriteLine(sup.NodeKey1 + " " + sup.restrainBradevia(Ax, Ay, Az));
                            sw.Flush();
                        }

                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(id) / c) * 100);
                    }
                }


                // The integration scheme, load curves and equilibrium stages are written only for
                // DynamicNonLinear, not for buckling, even though buckling uses the dynamics
                // header.
                if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear)
                {
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# INTEGRATION SCHEME");
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("#");

                    sw.WriteLine("integration.scheme");
                    // Newmark writes beta and gamma, and HHT writes alpha. Any other scheme value
                    // leaves integration.scheme with no parameter lines.
                    switch (An.BradeviaIntegrationScheme)
                    {
                        case BradeviaIntegrationSchemeEnum.Newmark:
                            sw.WriteLine("scheme = newmark");
                            sw.WriteLine("beta = " + ConvPure(An.DynamicBeta));
                            sw.WriteLine("gamma = " + ConvPure(An.DynamicGamma));
                            break;
                        case BradeviaIntegrationSchemeEnum.HHT:
                            sw.WriteLine("scheme = hilber.hughes.taylor");
                            sw.WriteLine("alpha = " + ConvPure(An.DynamicAlfa));
                            break;
                    }


                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# LINEAR CURVES");
                    sw.WriteLine("# ==================================");

                    // Creo curve per i carichi

                    sw.WriteLine("linear.curves");

                    // WriteAccelerogrammi set start_time to the negated first positive time of the
                    // X record. Value throws when start_time is null, which happens when no time
                    // in the X record is positive. ToString uses the current culture, so a comma
                    // separator is turned into a dot.
                    sw.WriteLine("start.time = " + start_time.Value.ToString().Replace(",", "."));

                    // Each excited direction gets a curve named ex, ey or ez that points at its
                    // record file by name only, since the record files sit in the same directory
                    // as the deck. Every curve uses len, the X row count, as its last line;
                    // WriteAccelerogrammi produces equal counts for the three files.
                    if (Ax == true)
                    {
                        sw.WriteLine("#");
                        sw.WriteLine("crv.name = ex");
                        sw.WriteLine("file = " + Path.GetFileName(fileAccX));
                        sw.WriteLine("first.line = 1");
                        sw.WriteLine("last.line = " + Convert.ToString(len));
                        sw.WriteLine("format = (1x,2(e15.7,1x))");
                    }

                    if (Ay == true)
                    {
                        sw.WriteLine("#");
                        sw.WriteLine("crv.name = ey");
                        sw.WriteLine("file = " + Path.GetFileName(fileAccY));
                        sw.WriteLine("first.line = 1");
                        sw.WriteLine("last.line = " + Convert.ToString(len));
                        sw.WriteLine("format = (1x,2(e15.7,1x))");
                    }

                    if (Az == true)
                    {
                        sw.WriteLine("#");
                        sw.WriteLine("crv.name = ez");
                        sw.WriteLine("file = " + Path.GetFileName(fileAccZ));
                        sw.WriteLine("first.line = 1");
                        sw.WriteLine("last.line = " + Convert.ToString(len));
                        sw.WriteLine("format = (1x,2(e15.7,1x))");
                    }


                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# EQUILIBRIUM STAGES");
                    sw.WriteLine("# ==================================");

                    sw.WriteLine("# End of stage has to be within the end of the curve, check for it.");
                    sw.WriteLine("equilibrium.stages");
                    sw.WriteLine("end.of.stage    steps");

                    StageItem currStage;
                    // Each stage item gives an end time and a step count, written in the order of
                    // the StageItems values.
                    for (int id = 0; id < An.StageItems.Values.Count; id++)
                    {
                        currStage = An.StageItems.Values.ElementAt(id);
                        sw.WriteLine(ConvPure(currStage.EndOfStages) + " " + ConvPure(currStage.Steps));
                    }
                    sw.WriteLine("#");
                }

                // Applied loads are written for every kind except Modal.
                if (An.AnalysisTypeEnum != TypeAnalysisEnum.Modal)
                {
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# applied.loading");
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("applied.loading");

                    {
                        // ForzaTrue makes the section header (initial/proportional loads) print
                        // once per chain step, before the first non-zero element load.
                        Boolean ForzaTrue = true;
                        GroupNameProperties = "";

                        Int32 count = 1;
                        Int32 totalcount = analysisSequence.Count;

                        // The chain is replayed from its root, the last entry, down to An at entry
                        // 0. For each step, PrepareModelForAnalysis generates the loads of that
                        // analysis and combination on the shared collections before frames, slabs
                        // and nodes are scanned. The rows of each step therefore come from that
                        // step's loads.
                        for (int ctr = totalcount - 1; ctr >= 0; ctr--)
                        {
                            Int32 analysisId = analysisSequence[ctr].AnalysisKey;
                            Int32 combinationId = analysisSequence[ctr].CombinationKey;
                            Analysis analysisPushOver = AllAnalyses[analysisId];
                            PrepareModelForAnalysis(model.Collections, analysisPushOver, combinationId, PathSessionDir);
                            ForzaTrue = true;

                            //Give a name and decide which data to use
                            Int32 ForzaSiNo = 1;
                            Int32 UniversalSiNo = 1;
                            Int32 DynamicsSiNo = 1;
                            // The three switches are fixed at 1, so the sum test always passes and
                            // frames, slabs and nodes are all scanned. For StaticNonLinear, the
                            // first step of a multi-step chain writes initial.loads and every
                            // later step writes proportional.loads. A two-entry chain gives
                            // initial.loads for the root and proportional.loads for An, while a
                            // single analysis gets proportional.loads. DynamicNonLinear always
                            // uses initial.loads; other kinds keep the empty string, so their kind
                            // line is blank.
                            if (An.AnalysisTypeEnum == TypeAnalysisEnum.StaticNonLinear)
                            {
                                if (UniversalSiNo + ForzaSiNo + DynamicsSiNo > 0)
                                    if (count == 1 && totalcount > 1)
                                        GroupNameProperties = "initial.loads";
                                    else
                                        GroupNameProperties = "proportional.loads";
                            }
                            else if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear)
                            {
                                if (UniversalSiNo + ForzaSiNo + DynamicsSiNo > 0)
                                    GroupNameProperties = "initial.loads";
                            }

                            if (ForzaSiNo > 0)
                            {
                                c = model.Collections.Frames.Count;
                                for (int i = 0; i < c; i++)
                                {
                                    ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);

                                    Frame fr = model.Collections.Frames.Collection.ElementAt(i).Value.GetAs<Frame>();

                                    Vector3 force = new Vector3(Convert.ToSingle(fr.Qx1), Convert.ToSingle(fr.Qy1), Convert.ToSingle(fr.Qz1));
                                    // Only frames with a non-zero load produce a row: a udl1 load
                                    // rotated from the frame's local axes to global and converted
                                    // as force per length. The kind line and column header come
                                    // before the first such row of this step.
                                    if (force.Length() > 0)
                                    {
                                        if (ForzaTrue)
                                        {
                                            ForzaTrue = false;
                                            sw.WriteLine(GroupNameProperties);
                                            sw.WriteLine("elm.name type value");
                                        }

                                        force = fr.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(force);
                                        sw.WriteLine("F" + fr.Key + " udl1 " + ConvForcePerLen(force.X) + " " + ConvForcePerLen(force.Y) + " " + ConvForcePerLen(force.Z));
                                        sw.Flush();
                                    }
                                }
                            }

                            if (UniversalSiNo > 0)
                            {
                                c = model.Collections.Slabs.Count;
                                for (int i = 0; i < c; i++)
                                {
                                    ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);
                                    KeyValuePair<Int32, Slab> kv = model.Collections.Slabs.Collection.ElementAt(i);
                                    Slab slab = kv.Value.GetAs<Slab>();

                                    Vector3 surfaceForce = new Vector3(Convert.ToSingle(slab.Qx), Convert.ToSingle(slab.Qy), Convert.ToSingle(slab.Qz));
                                    // Slab loads follow the same pattern with the SL prefix and
                                    // force-per-surface conversion. ForzaTrue is shared with the
                                    // frame loop, so a step with both frame and slab loads writes
                                    // one header.
                                    if (surfaceForce.Length() > 0)
                                    {
                                        if (ForzaTrue)
                                        {
                                            ForzaTrue = false;
                                            sw.WriteLine(GroupNameProperties);
                                            sw.WriteLine("elm.name type value");
                                        }

                                        surfaceForce = slab.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(surfaceForce);
                                        sw.WriteLine("SL" + slab.Key + " udl1 " + ConvForcePerSurface(surfaceForce.X) + " " + ConvForcePerSurface(surfaceForce.Y) + " " + ConvForcePerSurface(surfaceForce.Z));
                                    }
                                }
                            }
                            if (DynamicsSiNo > 0)
                            {
                                Boolean ForzaNodT = true;

                                c = model.Collections.NodeC.Count;
                                for (int i = 0; i < c; i++)
                                {
                                    ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);

                                    var kv = model.Collections.NodeC.Collection.ElementAt(i);
                                    NodeC nc = kv.Value.GetAs<NodeC>();
                                    // Max or Min being non-zero means at least one of the six
                                    // components is non-zero. Components 0 to 2 are written as x,
                                    // y and z forces, 3 to 5 as rx, ry and rz moments, and zero
                                    // components are skipped. For example, P = (0, 0, -5, 0, 0, 0)
                                    // writes one z force row.
                                    if (nc.P.Max() != 0 || nc.P.Min() != 0)
                                    {
                                        if (ForzaTrue)
                                        {
                                            ForzaTrue = false;
                                        }

                                        // ForzaNodT writes the load kind and the
                                        // node/direction/type/value header before the first
                                        // nodal load.
                                        if (ForzaNodT)
                                        {
                                            ForzaNodT = false;
                                            sw.WriteLine(GroupNameProperties);
                                            sw.WriteLine("nod.name direction type value");
                                        }

                                        if (nc.P[0] != 0)
                                            sw.WriteLine(nc.NodeKey + " x force " + ConvForce(nc.P[0]));

                                        if (nc.P[1] != 0)
                                            sw.WriteLine(nc.NodeKey + " y force " + ConvForce(nc.P[1]));

                                        if (nc.P[2] != 0)
                                            sw.WriteLine(nc.NodeKey + " z force " + ConvForce(nc.P[2]));

                                        if (nc.P[3] != 0)
                                            sw.WriteLine(nc.NodeKey + " rx force " + ConvMoment(nc.P[3]));

                                        if (nc.P[4] != 0)
                                            sw.WriteLine(nc.NodeKey + " ry force " + ConvMoment(nc.P[4]));

                                        if (nc.P[5] != 0)
                                            sw.WriteLine(nc.NodeKey + " rz force " + ConvMoment(nc.P[5]));
                                    }
                                }
                            }
                            count++;
                        }

                        // For DynamicNonLinear, each node restraint gets one acceleration row per
                        // excited direction, pointing at curve ex, ey or ez. The scale factor is
                        // that of the first dynamic load, written with default formatting.
                        // ElementAt(0) throws if the analysis has no dynamic loads.
                        if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear)
                        {
                            if (model.Collections.Restraints.Count > 0)
                            {
                                sw.WriteLine("dynamic.loads");
                                sw.WriteLine("nod.name   direction   type   crv.name   value");

                                c = model.Collections.Restraints.Count;
                                for (int id = 0; id < c; id++)
                                {
                                    ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(id) / c) * 100);

                                    var kv = model.Collections.Restraints.Collection.ElementAt(id);
                                    var sup = kv.Value.GetAs<Restraint>();


                                    if (sup.Type == TypeRestraintEnum.Node)
                                    {
                                        var dl = An.DynamicLoads.Values.ElementAt(0);
                                        if (Ax == true)
                                            sw.WriteLine(sup.NodeKey1 + "   x   a  ex " + dl.ScaleFactor.ToString());

                                        if (Ay == true)
                                            sw.WriteLine(sup.NodeKey1 + "   y   a  ey " + dl.ScaleFactor.ToString());

                                        if (Az == true)
                                            sw.WriteLine(sup.NodeKey1 + "   z   a  ez " + dl.ScaleFactor.ToString());

                                        sw.Flush();
                                    }
                                }
                            }
                        }


                        // Phases group consecutive items of the same kind under one header.
                        // Example: Force, Force, Displacement, Force writes load.control with two
                        // rows, displacement.control with one row, then load.control again with
                        // one row. Each switch re-arms the other header.
                        if (An.AnalysisTypeEnum == TypeAnalysisEnum.StaticNonLinear)
                        {
                            sw.WriteLine("#");
                            sw.WriteLine("phases");
                            Boolean switchLoadControl = true;
                            Boolean switchDisplacementControl = true;
                            foreach (BradeviaPhaseItem currPhase in An.BradeviaPhases.Values)
                            {
                                switch (currPhase.Phase)
                                {
                                    case BradeviaPhaseTypeEnum.Force:
                                        if (switchLoadControl)
                                        {
                                            switchDisplacementControl = true;
                                            switchLoadControl = false;
                                            sw.WriteLine("load.control");
                                            sw.WriteLine("increment path steps");
                                        }
                                        sw.WriteLine(ConvPure(currPhase.Increment) + " " + currPhase.GetPath() + " " + currPhase.Steps);
                                        break;
                                    case BradeviaPhaseTypeEnum.Displacement:
                                        if (switchDisplacementControl)
                                        {
                                            switchLoadControl = true;
                                            switchDisplacementControl = false;
                                            sw.WriteLine("displacement.control");
                                            sw.WriteLine("nod.name dire increment path steps");
                                        }

                                        ModelPoint mPoint = model.Collections.ModelPoints.Get(currPhase.ModelPointKey) as ModelPoint;

                                        // Displacement rows are written only for model points on
                                        // nodes. Any other model point writes nothing, although
                                        // the displacement header may already be out.
                                        if (mPoint.ElementType == ElementTypeEnum.Node)
                                        {
                                            Node node = (model.Collections.Nodes.Get(mPoint.ElementKey)).GetAs<Node>();

                                            sw.WriteLine(node.Key + " " + currPhase.DirectionName + " " + ConvPure(currPhase.Increment) + " " + currPhase.GetPath() + " " + ConvPure(currPhase.Steps));
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }

                // A modal deck ends with a fixed Lanczos request and returns here. The finally
                // block still disposes the writer, and the solver, iteration and output blocks
                // below are not written for Modal.
                if (An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                {
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# EIGEN PROBLEM ");
                    sw.WriteLine("# ==================================");
                    sw.WriteLine(" lanczos");
                    sw.WriteLine("number = 3");
                    sw.WriteLine("w.min = 0");
                    sw.WriteLine("w.max = 1.e10");
                    sw.WriteLine("shift = 0");
                    sw.WriteLine("steps = 100");
                    sw.WriteLine(" ");
                    sw.WriteLine("end");
                    // ritorna 
                    return;
                }

                // nv is 0, so the solver line written is the frontal one.
                Int32 nv = 0;
                if (An.AnalysisTypeEnum != TypeAnalysisEnum.Modal)
                {
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# Solution of the equations ");
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("#");
                    sw.WriteLine("solution.of.equations");
                    if (nv != 0)
                        sw.WriteLine("solver = mumps # MUMPS = Multifrontal Massively Parallel sparse direct Solver");
                    else
                        sw.WriteLine("solver = frontal");

                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# iterative.strategy");
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("#");
                    sw.WriteLine("iterative.strategy");
                    sw.WriteLine("# number.of.iterations The maximum number of iterations performed for each increment. Default = 10");
                    sw.WriteLine("# initial.reformations The number of initial reformations of the tangent stiffness matrix ");
                    sw.WriteLine("#                      within an increment. Default = 10");
                    sw.WriteLine("# step.reduction The step reduction factor used when convergence is not achieved. Default = 5");
                    sw.WriteLine("# divergence.iteration The iteration after which divergence checks are performed. Default = 6");
                    sw.WriteLine("# scaled.iterations Number of iterations (> 2) after divergence over which the iterative ");
                    sw.WriteLine("#                   displacement corrections are gradually scaled from zero to their full value. Default = 1 (scaling off)");
                    sw.WriteLine("# tol.relax.level Step-reduction level (0 to 3) from and above which tolerance relaxation");
                    sw.WriteLine("#                 (between tolerance and maximum.tolerance) is allowed. Default = 0");
                    sw.WriteLine("# maximum.convergence The maximum convergance value allowed for any iteration Default = 1000");
                    sw.WriteLine("#");
                    // These iteration settings are appended with their default string conversion
                    // rather than through ConvPure.
                    sw.WriteLine("number.of.iterations = " + An.MaxIterations);
                    sw.WriteLine("initial.reformations = " + An.InitialReformations);
                    sw.WriteLine("step.reduction = " + An.StepReduction);
                    sw.WriteLine("divergence.iteration = " + An.DivergenceIteration);
                    // scaled.iterations and tol.relax.level are written behind #, so they stay in
                    // the deck as comment lines with their values rather than as active settings.
                    sw.WriteLine("#scaled.iterations = " + An.ScaledIterations);
                    sw.WriteLine("#tol.relax.level = " + An.TotalRelaxLevel);
                    sw.WriteLine("maximum.convergence = " + An.MaximumConvergence);
                    sw.WriteLine("#");

                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# convergence.criteria");
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("convergence.criteria  ");

                    sw.WriteLine("tolerance = " + ConvPure(An.ConvergenceTolerance));
                    // The criterion picks which references follow the tolerance: force and moment,
                    // displacement and rotation, or work. Another value writes only the tolerance.
                    switch (An.BradeviaConvergenceCriteria)
                    {
                        case ConvegenceCriteriaEnum.ForceMoment:
                            sw.WriteLine("force.ref = " + ConvPure(An.ConvergenceToleranceForce));
                            sw.WriteLine("moment.ref = " + ConvPure(An.ConvergenceToleranceMoment));
                            break;
                        case ConvegenceCriteriaEnum.DispRotation:
                            sw.WriteLine("displacement.ref = " + ConvPure(An.ConvergenceToleranceDisplacement));
                            sw.WriteLine("rotation.ref = " + ConvPure(An.ConvergenceToleranceRotation));
                            break;
                        case ConvegenceCriteriaEnum.Work:
                            sw.WriteLine("work.ref = " + ConvPure(An.WorkReference));
                            break;
                    }

                    sw.WriteLine("maximum.tolerance = " + ConvPure(An.MaximumTolerance));
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# output");
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("#");
                    sw.WriteLine("output");


                    switch (An.AnalysisTypeEnum)
                    {
                        case TypeAnalysisEnum.StaticLinear:
                        case TypeAnalysisEnum.StaticNonLinear:
                        case TypeAnalysisEnum.DynamicNonLinear:
                        case TypeAnalysisEnum.BucklingBranchSwitchingBradevia:
                            // Write, not WriteLine, builds one line from the frequency and the
                            // optional stress and local flags, and the WriteLine(" ") after the
                            // switch ends it. Example: frequency 5 with stress but not local gives
                            // "frequency 5 stress " followed by a newline.
                            sw.Write("frequency " + An.OutputFrequency);
                            if (An.hasStress) { sw.Write(" stress"); }
                            if (An.LocalDisplacement) { sw.Write(" local"); }
                            break;
                        case TypeAnalysisEnum.Modal:
                            sw.WriteLine("eige " + ConvPure(An.NumberOfEigenModes));
                            break;
                    }
                    sw.WriteLine(" ");
                    sw.WriteLine("end");
                }
            }
            finally
            {
                // Disposing the writer flushes the remaining text and closes the file. This also
                // runs on the Modal return and when a block throws.
                if (sw != null)
                    sw.Dispose();
            }
        }
        #endregion

        #region scrivi file DAT con partizionamento

        /// <summary>
        /// Entry point of the partitioned writer. It builds the restart chain, generates loads when
        /// An has no restart, and writes the accelerogram record files once for the whole tree. It
        /// then assigns every element to a group of the main group's tree and calls the recursive
        /// overload on An.MainGroupKey with file index 0. Chains with a restart get their loads
        /// later, per step, inside the recursive overload.
        /// </summary>
        public void MakeFileDatPartition(Model model, SortedList<Int32, Analysis> AllAnalyses, SortedList<Int32, LoadFunction> LoadFunctions, Analysis An, Int32 Combination, String PathSessionDir, String filename)
        {
            // File index counter, shared by reference through the recursion. Index 0 keeps the
            // plain file name.
            Int32 id = 0;

            Int32 analysisRestartId = An.InitialAnalysisKey;
            List<AnalysisReference> analysisSequence = new List<AnalysisReference>();
            analysisSequence.Add(new AnalysisReference(An.Key, Combination));

            // Same restart chain as in MakeFileDat. Here it decides whether loads are generated
            // now and whether the chain is logged as too long.
            while (analysisRestartId > 0)
            {
                Analysis analysisRestart = AllAnalyses[analysisRestartId];
                Int32 combinationRestart = (analysisRestart.States.ContainsKey(Combination) == true ? Combination : analysisRestart.States.First().Key);
                analysisSequence.Add(new AnalysisReference(analysisRestartId, combinationRestart));
                analysisRestartId = analysisRestart.InitialAnalysisKey;
            }

            // With no restart, the loads are generated here once. The recursive overload calls
            // PrepareModelForAnalysis only when the chain has more than one entry, so every file
            // of the tree reads these same loads.
            if (analysisSequence.Count == 1)
            {
                Int32 analysisId = analysisSequence[0].AnalysisKey;
                Int32 combinationId = analysisSequence[0].CombinationKey;

                Analysis analysisRestart = AllAnalyses[analysisId];

                PrepareModelForAnalysis(model.Collections, analysisRestart, combinationId, PathSessionDir);
            }
            else if (analysisSequence.Count > 2)
            {
                // Chains with more than one restart are reported to the logger from the root down,
                // and writing still goes on.
                Logger.Log("Unable to run analysis " + An.Name + " (" + Combination + ") because restart from more than one analysis. ", DebugLevel.Error);
                Logger.Log("Restart sequence of the analysis: " + An.Name + " (" + Combination + ")", DebugLevel.Info);
                Int32 counter = 1;
                for (int ctr = analysisSequence.Count - 1; ctr >= 0; ctr--)
                {
                    Int32 analysisId = analysisSequence[ctr].AnalysisKey;
                    Int32 combinationId = analysisSequence[ctr].CombinationKey;
                    Analysis analysisRestart = AllAnalyses[analysisId];
                    Logger.Log(counter + ") Analyses: " + analysisRestart.Name + " (" + combinationId + ")", DebugLevel.Info);
                    counter++;
                }
            }

            #region loads time function

            string fileAccX;
            string fileAccY;
            string fileAccZ;
            Int32 len;
            Boolean Ax;
            Boolean Ay;
            Boolean Az;
            double? start_time;

            // Called for every kind, but only DynamicNonLinear produces record rows. The file
            // names, flags, length and start time are passed down, so every partition file refers
            // to the same curve files next to the main deck.
            WriteAccelerogrammi(model, An, filename, out Ax, out Ay, out Az, out fileAccX, out fileAccY, out fileAccZ, out len, out start_time);

            #endregion loads time funcion

            LogAnalysisEvent_RaiseEvent("Finding elements for each partition..");
            // Reports -1, which the rounding method raises as a distinct value whenever the last
            // progress was not -1.
            this.ProgressAnalysisEvent_RaiseEvent(-1);

            // Group keys are first cleared on the elements and then set from the tree under the
            // main group. CheckInGroup compares an element's KeyGroupObjects with a group's key,
            // so this must run before any file is written.
            ModelManagement.ComputationalElementsOperations.GroupObjectOperations.SetGroupKeyZero(model.Collections);

            ModelManagement.ComputationalElementsOperations.GroupObjectOperations.SetGroupKeys(model.Collections, An.MainGroupKey);

            // Starts the recursion at the main group. When the call returns, id equals the number
            // of files written.
            MakeFileDatPartition(ref id, model, AllAnalyses, LoadFunctions, An, Combination, PathSessionDir, filename, fileAccX, fileAccY, fileAccZ, Ax, Ay, Az, len, start_time, An.MainGroupKey);
        }

        /// <summary>
        /// Writes the file of one group and then recurses into each child group, depth first. The
        /// id counter is shared by ref, so each file gets the next index. Elements are filtered
        /// with CheckInGroup or IsNodeCinGroup against this group's key. While writing, it sets
        /// ParentKey and NumNodesBoundary on each child and ParentRank on itself, and the
        /// children's files, written afterwards, read those values.
        /// </summary>
        public void MakeFileDatPartition(ref int id, Model model, SortedList<Int32, Analysis> AllAnalyses, SortedList<Int32, LoadFunction> LoadFunctions, Analysis An, Int32 Combination, String PathSessionDir, String filename, String fileAccX, String fileAccY, String fileAccZ, Boolean Ax, Boolean Ay, Boolean Az, Int32 len, double? start_time, Int32 GroupKey)
        {
            GroupObjects gr = model.Collections.Templates[GroupKey] as GroupObjects;

            // N is the number of element keys of the group. When N is 0, the element, node,
            // restraint and load loops below are skipped. Headers written before those loops still
            // appear, while headers written lazily inside them do not.
            gr.N = gr.ElementKeys.Count;

            // ParentRank records this group's file index, which a child's file writes as
            // parent.rank.
            gr.ParentRank = id;

            // numerazione nome file
            string pathDestination;
            // Child files take the base name plus # and a three-digit index, in the same
            // directory. Example: with main group M whose children are A and B, and A having child
            // A1, the files are name.dat for M, name#001 for A, name#002 for A1 and name#003 for
            // B.
            if (id > 0)
                pathDestination = Path.GetDirectoryName(filename) + "\\" + Path.GetFileNameWithoutExtension(filename) + "#" + id.ToString("000") + ".dat";
            else
                pathDestination = filename;

            LogAnalysisEvent_RaiseEvent("Writing file: " + Path.GetFileName(pathDestination));
            this.ProgressAnalysisEvent_RaiseEvent(0);


            StreamWriter sw = new StreamWriter(pathDestination, false);

            try
            {
                sw.WriteLine("# ==================================");
                sw.WriteLine("# Analysis definition");
                sw.WriteLine("# ==================================");
                sw.WriteLine("#");


                // Unlike the single-file writer, the dynamics branch writes no record files here;
                // the entry overload already wrote them once.
                switch (An.AnalysisTypeEnum)
                {
                    case TypeAnalysisEnum.StaticLinear:
                        sw.WriteLine("analysis 3d.full statics");
                        break;
                    case TypeAnalysisEnum.StaticNonLinear:
                        sw.WriteLine("analysis 3d.full statics");
                        break;
                    case TypeAnalysisEnum.BucklingBranchSwitchingBradevia:
                    case TypeAnalysisEnum.DynamicNonLinear:
                        sw.WriteLine("analysis 3d.full dynamics");
                        sw.WriteLine("default.parameters");
                        sw.WriteLine("mass.damping.parameter = " + ConvPure(An.BradeviaMassDampingParameter));
                        sw.WriteLine("stiffness.damping.parameter = " + ConvPure(An.BradeviaStiffDampingParameter));
                        break;
                    case TypeAnalysisEnum.Modal:
                        sw.WriteLine("analysis 3d.full eigenvalue");
                        break;
                }

                sw.WriteLine("#");
                sw.WriteLine("# ==================================");
                sw.WriteLine("# Materials");
                sw.WriteLine("# ==================================");
                sw.WriteLine("materials");
                sw.WriteLine("mat.name model properties");

                Int32 countMat = 0;
                Int32 c = model.Collections.Templates.Count;

                LogAnalysisEvent_RaiseEvent("Writing tables..");
                LogAnalysisEvent_RaiseEvent("Materials..");

                // Materials are renumbered from MAT1 in each file, in template order, because
                // countMat starts at 0 on every call.
                for (int i = 0; i < c; i++)
                {
                    ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);
                    KeyValuePair<Int32, TemplateBase> kvp = model.Collections.Templates.ElementAt(i);
                    TemplateBase g = kvp.Value;

                    if (PurposeTypeManager.SamePurposeTypeGroup(g.PurposeType, PurposeTypeEnum.MasonryMaterial))
                    {
                        if (g.PurposeType == PurposeTypeEnum.SteelMaterial)
                        {
                            SteelMaterial mat = g as Objects.Material.SteelMaterial;

                            countMat++;
                            mat.NameBradevia = "MAT" + countMat.ToString();
                            sw.WriteLine("#" + mat.NameBradevia + " = " + mat.Name);
                            if (mat.ElasticTraz == true)
                            {
                                sw.WriteLine(mat.NameBradevia + " stl1 " + ConvTension(mat.E) + " " + ConvTension(mat.fydTraz * 1000) + " " + ConvPure(mat.MuTraction));
                            }
                            else
                            {
                                sw.WriteLine(mat.NameBradevia + " stl1 " + ConvTension(mat.E) + " " + ConvTension((float)(mat.fydTraz)) + " " + ConvPure(mat.MuTraction));
                            }
                        }
                        if (g.PurposeType == PurposeTypeEnum.ConcreteMaterial)
                        {
                            ConcreteMaterial mat = g as Objects.Material.ConcreteMaterial;

                            countMat++;
                            mat.NameBradevia = "MAT" + countMat.ToString();
                            sw.WriteLine("#" + mat.NameBradevia + " = " + mat.Name);

                            if (mat.ConstitutiveLaw == ConstitutiveLawConcreteEnum.BradeviaCon1)
                            {
                                sw.WriteLine(mat.NameBradevia + " con1 " + ConvTension(mat.Ec1) + " " + ConvTension(mat.fc1) + " " + ConvTension(mat.Ec2) + " " + ConvTension(mat.fc2) + " " + ConvTension(mat.Et1) + " " + ConvTension(mat.ft) + " " + ConvTension(mat.Et2) + " " + ConvPure(mat.Alpha));
                            }
                            else if (mat.ConstitutiveLaw == ConstitutiveLawConcreteEnum.BradeviaCon11)
                            {
                                sw.WriteLine(mat.NameBradevia + " con11 " + ConvTension(mat.E) + " " + mat.E_r2 + " " + mat.E_T1 + " " + mat.E_T2 + " " + mat.E_T3 + " &");
                                sw.WriteLine(ConvPure(mat.Poisson) + " " + mat.Poisson_r2 + " " + mat.Poisson_T1 + " " + mat.Poisson_T2 + " " + mat.Poisson_T3 + " &");
                                sw.WriteLine(ConvTension(mat.ft) + " " + mat.ft_r2 + " " + mat.ft_T1 + " " + mat.ft_T2 + " " + mat.ft_T3 + " &");
                                sw.WriteLine(ConvTension(mat.a) + " " + mat.a_r2 + " " + mat.a_T1 + " " + mat.a_T2 + " " + mat.a_T3 + " &");
                                sw.WriteLine(ConvTension(mat.EpsTh) + " " + mat.EpsTh_r2 + " " + mat.EpsTh_T1 + " " + mat.EpsTh_T2 + " " + mat.EpsTh_T3 + " &");
                                sw.WriteLine(ConvTension(mat.fc) + " " + mat.fc_r2 + " " + mat.fc_T1 + " " + mat.fc_T2 + " " + mat.fc_T3 + " &");
                                sw.WriteLine(ConvPure(mat.Sc) + " " + ConvPure(mat.Rc) + " " + ConvPure(mat.Mc) + " " + ConvPure(mat.Bc) + " " + ConvPure(mat.Bs) + " " + ConvPure(mat.PhiS) + " " + ConvPure(mat.GammaS) + "");
                            }
                        }

                        // MasonryMaterial templates are read as ElasticIsotropicMaterial and
                        // written as beth records with E and Poisson. The single-file writer does
                        // not emit this kind.
                        if (g.PurposeType == PurposeTypeEnum.MasonryMaterial)
                        {
                            Objects.Material.ElasticIsotropicMaterial mat = g as Objects.Material.ElasticIsotropicMaterial;

                            countMat++;
                            mat.NameBradevia = "MAT" + countMat.ToString();
                            sw.WriteLine("#" + mat.NameBradevia + " = " + mat.Name);
                            sw.WriteLine(mat.NameBradevia + " beth " + ConvTension(mat.E) + " " + ConvPure(mat.Poisson) + "");
                        }

                    }
                }


                sw.WriteLine("# ==================================");
                sw.WriteLine("# Sections");
                sw.WriteLine("# ==================================");
                sw.WriteLine("#");
                sw.WriteLine("sections");
                sw.WriteLine("sec.name type mat.name dimensions");

                LogAnalysisEvent_RaiseEvent("Sections..");

                Int32 countSec = 0;
                c = model.Collections.Templates.Count;
                for (int i = 0; i < c; i++)
                {
                    ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);
                    KeyValuePair<Int32, TemplateBase> kvp = model.Collections.Templates.ElementAt(i);
                    TemplateBase g = kvp.Value;

                    switch (g.PurposeType)
                    {
                        case PurposeTypeEnum.RectangularSection:
                            if (FrameOperations.CatchIfTemplateIsUsed(g, model.Collections) == false)
                                continue;

                            RectangularSectionTemplate section1 = g as RectangularSectionTemplate;

                            countSec++;
                            section1.NameBradevia = "SEC" + countSec.ToString();

                            sw.WriteLine("#" + section1.NameBradevia + " = " + section1.Name);
                            if (section1.IsReinforced == true)
                            {
                                sw.WriteLine(section1.NameBradevia + " rcts " + model.Collections.Templates[section1.ReinforcementMaterialKey].NameBradevia + " "
                                                                                                + model.Collections.Templates[section1.UnconfinedMaterialKey].NameBradevia + " "
                                                                                                + model.Collections.Templates[section1.ConfinedMaterialKey].NameBradevia + " "
                                                                                                + ConvLen(section1.Df) + " "
                                                                                                + ConvLen(section1.Dw) + " "
                                                                                                + ConvLen(section1.df) + " "
                                                                                                + ConvLen(section1.dw) + " "
                                                                                                + ConvLen(section1.Bf) + " "
                                                                                                + ConvLen(section1.Bw) + " "
                                                                                                + ConvLen(section1.bf) + " "
                                                                                                + ConvLen(section1.bw) + " "
                                                                                                + section1.ReinforcementInfo(unit));
                            }
                            else
                            {
                                sw.WriteLine(section1.NameBradevia + " rss "
                                                                + model.Collections.Templates[section1.MaterialKey].NameBradevia + " "
                                                                  + ConvLen(section1.B) + " " + ConvLen(section1.H));
                            }
                            break;
                        case PurposeTypeEnum.SlabCompositeSection:
                            // Same section records as the single-file writer, except that R is
                            // converted as a pure number here.
                            if (Slab.CatchIfTemplateIsUsed(g, model.Collections) == true)
                            {
                                SlabCompositeSectionTemplate section2 = g as SlabCompositeSectionTemplate;
                                countSec++;
                                section2.NameBradevia = "SEC" + countSec.ToString();

                                sw.WriteLine("#" + section2.NameBradevia + " = " + section2.Name);
                                sw.WriteLine(section2.NameBradevia + " cslb " + model.Collections.Templates[section2.DeckParallelMaterialKey].NameBradevia + " "
                                                                                                + model.Collections.Templates[section2.DeckOrthoMaterialKey].NameBradevia + " "
                                                                                                + model.Collections.Templates[section2.ReinforcementMaterialKey].NameBradevia + " "
                                                                                                + model.Collections.Templates[section2.MaterialKey].NameBradevia + " "
                                                                                                + ConvLen(section2.T) + " "
                                                                                                + ConvLen(section2.H) + " "
                                                                                                + ConvPure(section2.R) + " "
                                                                                                + ConvLen(section2.Td) + " "
                                                                                                + ConvLen(section2.Tx1()) + " "
                                                                                                + ConvLen(section2.Dx1) + " "
                                                                                                + ConvLen(section2.Ty1()) + " "
                                                                                                + ConvLen(section2.Dy1) + " "
                                                                                                + ConvLen(section2.Tx2()) + " "
                                                                                                + ConvLen(section2.Dx2) + " "
                                                                                                + ConvLen(section2.Ty2()) + " "
                                                                                                + ConvLen(section2.Dy2));
                            }
                            break;
                    }
                }

                // The chain is rebuilt inside each file. It drives the load-kind choice and the
                // per-step loop of the applied loading block.
                Int32 analysisRestartId = An.InitialAnalysisKey;
                List<AnalysisReference> analysisSequence = new List<AnalysisReference>();
                analysisSequence.Add(new AnalysisReference(An.Key, Combination));

                while (analysisRestartId > 0)
                {
                    Analysis analysisRestart = AllAnalyses[analysisRestartId];
                    Int32 combinationRestart = (analysisRestart.States.ContainsKey(Combination) == true ? Combination : analysisRestart.States.First().Key);
                    analysisSequence.Add(new AnalysisReference(analysisRestartId, combinationRestart));
                    analysisRestartId = analysisRestart.InitialAnalysisKey;
                }

                // Creo carichi se devo applicarli
                if (An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                {
                    // For Modal analyses, the loads of An's own combination are generated on the
                    // collections before the group tables, since the mass rows below derive mass
                    // from frame loads.
                    Logger.Log("Unable to run analysis " + An.Name + " (" + Combination + ") because restart from more than one analysis. ", DebugLevel.Error);
                    Logger.Log("Restart sequence of the analysis: " + An.Name + " (" + Combination + ")", DebugLevel.Info);
                    Int32 analysisId = analysisSequence[0].AnalysisKey;
                    Int32 combinationId = analysisSequence[0].CombinationKey;
                    Analysis analysisPushOver = AllAnalyses[analysisId];
                    // Generazione dei carichi
                    ModelLoadOperations.GenerateLoadsForPushOverAnalysis(model.Collections, analysisPushOver, combinationId, false);
                }

                // For chains with more than one restart, the sequence is logged. For buckling,
                // dynamic and modal kinds, the loads of An's combination are then generated.
                if (analysisSequence.Count > 2)
                {
                    Logger.Log("Unable to run analysis " + An.Name + " (" + Combination + ") because restart from more than one analysis. ", DebugLevel.Error);
                    Logger.Log("Restart sequence of the analysis: " + An.Name + " (" + Combination + ")", DebugLevel.Info);
                    Int32 counter = 1;
                    for (int ctr = analysisSequence.Count - 1; ctr >= 0; ctr--)
                    {
                        Int32 analysisId = analysisSequence[ctr].AnalysisKey;
                        Int32 combinationId = analysisSequence[ctr].CombinationKey;
                        Analysis analysisRestart = AllAnalyses[analysisId];
                        Logger.Log(counter + ") Analyses: " + analysisRestart.Name + " (" + combinationId + ")", DebugLevel.Info);
                        counter++;
                    }

                    switch (An.AnalysisTypeEnum)
                    {
                        case TypeAnalysisEnum.BucklingBranchSwitchingBradevia:
                        case TypeAnalysisEnum.DynamicNonLinear:
                        case TypeAnalysisEnum.Modal:
                            Int32 analysisId = analysisSequence[0].AnalysisKey;
                            Int32 combinationId = analysisSequence[0].CombinationKey;
                            Analysis analysisPushOver = AllAnalyses[analysisId];
                            // Generazione dei carichi
                            ModelLoadOperations.GenerateLoadsForPushOverAnalysis(model.Collections, analysisPushOver, combinationId, false);
                            break;
                    }
                }

                List<string> GroupNames = new List<string>();
                string GroupHeadTable = "";
                String GroupNameProperties = null;


                // gruppi 
                sw.WriteLine("# ==================================");
                sw.WriteLine("# G R O U P S");
                sw.WriteLine("# ==================================");
                sw.WriteLine("#");
                sw.WriteLine("groups");


                LogAnalysisEvent_RaiseEvent("Groups..");
                LogAnalysisEvent_RaiseEvent("Groups: Frame..");

                c = model.Collections.Frames.Count;
                // Frame groups cover only frames whose group key matches this group. GroupNames is
                // created anew in each call, so GrB numbering restarts at 1 in every file.
                if (gr.N > 0)
                {
                    for (int iFrame = 0; iFrame < c; iFrame++)
                    {
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(iFrame) / c) * 100);

                        KeyValuePair<Int32, Frame> kv = model.Collections.Frames.Collection.ElementAt(iFrame);
                        Frame fr = kv.Value.GetAs<Frame>();
                        if (CheckInGroup(gr, fr))
                        {
                            Frame frame = fr;
                            FrameSectionTemplateBase SectionFr = model.Collections.Templates[fr.SectionTemplateKey] as FrameSectionTemplateBase;
                            string SectionName = SectionFr.NameBradevia;

                            switch (fr.TypeBradevia)
                            {
                                case typeBeamBradeviaEnum.cbp3:
                                    GroupNameProperties = "grp.name sec.name monitoring.point";
                                    GroupHeadTable = SectionName + " " + SectionFr.GetMonitoringPoints();
                                    SetGroupNameBeam(ref GroupNames, ref frame, GroupNameProperties, GroupHeadTable, sw);
                                    break;
                                case typeBeamBradeviaEnum.qel3:
                                    GroupNameProperties = "grp.name sec.name";
                                    GroupHeadTable = SectionName;
                                    SetGroupNameBeam(ref GroupNames, ref frame, GroupNameProperties, GroupHeadTable, sw);
                                    break;
                                case typeBeamBradeviaEnum.qph3:
                                    GroupNameProperties = "grp.name sec.name subdivision";
                                    GroupHeadTable = SectionName + " " + fr.AutoSubdivisionBradevia;
                                    SetGroupNameBeam(ref GroupNames, ref frame, GroupNameProperties, GroupHeadTable, sw);
                                    break;
                            }
                        }
                    }
                }


                if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear || An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                {
                    GroupNameProperties = "grp.name   mass";
                    GroupNames.Clear();
                    c = model.Collections.Frames.Count;

                    LogAnalysisEvent_RaiseEvent("Groups: Frame mass elements..");

                    // Unlike the frame and link loops, the mass loop and the slab loop below do
                    // not call CheckInGroup. When N is positive, every frame of the model
                    // therefore receives a mass group name and row, and every slab a slab group.
                    if (gr.N > 0)
                    {
                        for (int i = 0; i < c; i++)
                        {
                            ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);

                            KeyValuePair<Int32, Frame> kv = model.Collections.Frames.Collection.ElementAt(i);
                            Frame fr = kv.Value.GetAs<Frame>();
                            Frame frame = fr;
                            FrameSectionTemplateBase SectionFr = model.Collections.Templates[fr.SectionTemplateKey] as FrameSectionTemplateBase;
                            Double A = SectionFr.GetA();
                            MaterialBase MatFr = model.Collections.Templates[SectionFr.GetMaterialKey()] as MaterialBase;

                            double press = 0; // N/cm

                            Vector3 force = new Vector3(Convert.ToSingle(fr.Qx1), Convert.ToSingle(fr.Qy1), Convert.ToSingle(fr.Qz1));
                            if (force.Length() > 0)
                            {
                                // kg/m
                                press = force.Length() / 981.6f; // N --> cm²
                                press *= 10;
                            }
                            else
                            {
                                press = 10 * MatFr.GetGamma() * A / 981.6; // N/cm --> kg/m
                            }


                            GroupHeadTable = press.ToString("E6").Replace(',', '.');
                            SetGroupNameLinearMass(ref GroupNames, ref frame, GroupNameProperties, GroupHeadTable, sw);
                        }
                    }
                }


                GroupNameProperties = "grp.name       stiffness.parameters";
                GroupNames.Clear();
                c = model.Collections.Links.Count;

                LogAnalysisEvent_RaiseEvent("Groups: Links..");

                if (gr.N > 0)
                {
                    for (int i = 0; i < c; i++)
                    {
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);

                        var kv = model.Collections.Links.Collection.ElementAt(i);
                        var lnk = kv.Value.GetAs<Link>();
                        // Only links of this group get a GrL group. The name is stamped on the
                        // link and read back by the link connectivity rows.
                        if (CheckInGroup(gr, lnk))
                        {
                            GroupHeadTable = lnk.GetProperties();
                            SetGroupNameLink(ref GroupNames, ref lnk, GroupNameProperties, GroupHeadTable, sw);
                            sw.Flush();
                        }
                    }
                }
                LogAnalysisEvent_RaiseEvent("Groups: Slab..");

                GroupNameProperties = "grp.name    sec.name    type    gauss.points    density    options";
                GroupNames.Clear();
                c = model.Collections.Slabs.Count;
                if (gr.N > 0)
                {
                    for (int iElemento = 0; iElemento < c; iElemento++)
                    {
                        var kv = model.Collections.Slabs.Collection.ElementAt(iElemento);
                        Slab slab = kv.Value.GetAs<Slab>();

                        SlabCompositeSectionTemplate sec = model.Collections.Templates[slab.SectionKey] as SlabCompositeSectionTemplate;
                        MaterialBase Mat2 = model.Collections.Templates[sec.MaterialKey] as MaterialBase;

                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(iElemento) / c) * 100);

                        float press = 0; // kg/m

                        Vector3 surfaceForce = new Vector3(Convert.ToSingle(slab.Qx), Convert.ToSingle(slab.Qy), Convert.ToSingle(slab.Qz));
                        if (surfaceForce.Length() > 0)
                        {
                            // kg/m
                            surfaceForce = slab.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(surfaceForce);
                            press = surfaceForce.Length() / ((sec.H + sec.T) * 981.6f); // N --> cm²
                        }
                        else
                        {
                            press = Convert.ToSingle(Mat2.GetGamma() / 981.6); // N/cm --> kg/m
                        }

                        var element = slab;

                        GroupHeadTable = sec.NameBradevia + " " + slab.GetCrossSection() + " " +
                                                            ConvPure(slab.GaussX) + " " + ConvPure(slab.GaussY) + " " + ConvPure(slab.GaussZ) + " " +
                                                            ConvDensity(press) + " " +
                                                            slab.BradeviaType;
                        SetGroupNameSlabs(ref GroupNames, ref element, GroupNameProperties, GroupHeadTable, sw);
                    }
                }

                // Nodes collects the boundary nodes of all child partitions, with repeats.
                // slabNodes receives the slab part of each pairwise search, and NodesSlab collects
                // those across all pairs.
                List<Int32> Nodes = new List<Int32>();
                List<Int32> slabNodes = null;
                List<Int32> NodesSlab = new List<Int32>();

                // A group with children writes a part table with one row per child partition and
                // its boundary node count. The counts are stored on the children and reused by the
                // element connectivity and partitioned boundary blocks.
                if (gr.ChildrenKeys.Count > 0)
                {
                    LogAnalysisEvent_RaiseEvent("Groups: Partition..");
                    sw.WriteLine("type = part");
                    sw.WriteLine("grp.name   \tnodes    ");
                    c = gr.ChildrenKeys.Count;
                    for (int i = 0; i < c; i++)
                    {
                        List<Int32> partitionNodes = new List<Int32>();
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);

                        KeyElementTypePair elem = gr.ChildrenKeys.ElementAt(i);

                        GroupObjects partition = model.Collections.Templates[elem.Key] as GroupObjects;
                        // Setting ParentKey here lets the child's own file, written later in the
                        // recursion, find this group as its parent.
                        partition.ParentKey = gr.Key;
                        Int32 numNodesBoundary = 0;
                        Int32 numChildreen = gr.ChildrenKeys.Count;
                        for (int j = 0; j < numChildreen; j++)
                        {
                            KeyElementTypePair elem2 = gr.ChildrenKeys.ElementAt(j);

                            GroupObjects partition2 = model.Collections.Templates[elem2.Key] as GroupObjects;
                            if (partition2.Key != partition.Key)
                            {
                                // slabNodes is filled by the call through out. Interface nodes
                                // that belong to slabs are collected as well, for the slab.nodes
                                // block.
                                partitionNodes.AddRange(ModelOperations.FindListNodeBetweenTwoGroups(ref model.Collections, partition, partition2, out slabNodes));
                                if (slabNodes.Count > 0)
                                {
                                    NodesSlab.AddRange(slabNodes);
                                }
                            }
                        }
                        // Example: partition A shares nodes 7 and 8 with B and node 8 with C, so
                        // partitionNodes is [7, 8, 8] and NumNodesBoundary becomes 2. The row
                        // reads A's group name followed by 2. Nodes keeps the repeats, and they
                        // are skipped when boundary nodes are written.
                        numNodesBoundary = partitionNodes.Distinct().ToList().Count;
                        Nodes.AddRange(partitionNodes);
                        partition.NumNodesBoundary = numNodesBoundary;
                        sw.WriteLine("# " + partition.GetGroupNameBradevia() + " = Group " + partition.Name);
                        sw.WriteLine(partition.GetGroupNameBradevia() + " " + numNodesBoundary);
                        sw.Flush();
                    }
                }

                sw.WriteLine("# ==================================");
                sw.WriteLine("# Structural nodes");
                sw.WriteLine("# ==================================");
                sw.WriteLine("#");
                sw.WriteLine("structural");
                sw.WriteLine("nod.n x y z");

                LogAnalysisEvent_RaiseEvent("Structural nodes..");

                List<Int32> GlobalNodes = new List<int>();
                List<Int32> NodesSlabGlobal = new List<Int32>();

                c = model.Collections.NodeC.Count;
                if (gr.N > 0)
                {
                    for (int i = 0; i < c; i++)
                    {
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);

                        var kv = model.Collections.NodeC.Collection.ElementAt(i);
                        NodeC nc = kv.Value.GetAs<NodeC>();

                        // IsNodeCinGroup keeps a computational node when any of its slave elements
                        // belongs to this group. GlobalNodes records the keys written, for the
                        // boundary block and the zero-load fallback.
                        if (IsNodeCinGroup(model, nc, gr))
                        {
                            Node nd = (model.Collections.Nodes.Get(nc.NodeKey)).GetAs<Node>();

                            sw.WriteLine(nd.Key + " " + ConvLen(nd.X) + " " + ConvLen(nd.Y) + " " + ConvLen(nd.Z));
                            sw.Flush();
                            GlobalNodes.Add(nd.Key);
                        }
                    }
                }

                // Aggiungo i nodi di confine come structural con stesso numeraizone
                if (gr.ChildrenKeys.Count > 0)
                {
                    // Boundary nodes of the child partitions that are not already structural nodes
                    // of this file are appended to the structural table with their own keys, so
                    // the partition connectivity rows can name them. Adding each to GlobalNodes
                    // also drops the repeats that Nodes holds.
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# Boundary nodes");
                    sw.WriteLine("# ==================================");

                    LogAnalysisEvent_RaiseEvent("Boundary nodes..");
                    //Analizzo punti di confine

                    foreach (int nodeNumber in Nodes)
                    {
                        if (!GlobalNodes.Contains(nodeNumber))
                        {
                            Node nd = (model.Collections.Nodes.Get(nodeNumber)).GetAs<Node>();
                            sw.WriteLine(nd.Key + " " + ConvLen(nd.X) + " " + ConvLen(nd.Y) + " " + ConvLen(nd.Z));
                            sw.Flush();
                            GlobalNodes.Add(nd.Key);
                        }
                    }
                    // Slab interface nodes are listed once each under slab.nodes with a fixed
                    // normal of 0 0 1, de-duplicated through NodesSlabGlobal.
                    if (NodesSlab.Count > 0)
                    {
                        sw.WriteLine("#");
                        sw.WriteLine("slab.nodes");
                        sw.WriteLine("normal.vector = 0 0 1");
                        sw.WriteLine("nod.name");
                        foreach (int slabNumber in NodesSlab)
                        {
                            if (!NodesSlabGlobal.Contains(slabNumber))
                            {
                                Node nd = (model.Collections.Nodes.Get(slabNumber)).GetAs<Node>();
                                sw.WriteLine(nd.Key);
                                sw.Flush();
                                NodesSlabGlobal.Add(nd.Key);
                            }
                        }
                    }
                }

                LogAnalysisEvent_RaiseEvent("Non structural nodes..");

                // ForzaTrue is shared by the frame and link loops. The non.structural header is
                // therefore written once, before the first in-group frame or link, and is absent
                // when the group has neither.
                Boolean ForzaTrue = true;
                c = model.Collections.Frames.Count;
                if (gr.N > 0)
                {
                    for (int i = 0; i < c; i++)
                    {
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);

                        KeyValuePair<Int32, Frame> kv = model.Collections.Frames.Collection.ElementAt(i);
                        Frame fr = kv.Value.GetAs<Frame>();

                        if (CheckInGroup(gr, fr))
                        {
                            if (ForzaTrue)
                            {
                                ForzaTrue = false;
                                sw.WriteLine("# ==================================");
                                sw.WriteLine("# Non structural nodes");
                                sw.WriteLine("# ==================================");
                                sw.WriteLine("#");
                                sw.WriteLine("non.structural  ");
                                sw.WriteLine("nod.name x y z");
                            }


                            Node nd = (model.Collections.Nodes.Get(fr.NodeKey1)).GetAs<Node>();

                            // inv for verify
                            Vector3 p = nd.Point + fr.ReferenceSystemE2;

                            sw.WriteLine(fr.NodeNonStructuralNameBradevia() + " " + ConvLen(p.X) + " " + ConvLen(p.Y) + " " + ConvLen(p.Z));
                            sw.Flush();
                        }
                    }
                }


                c = model.Collections.Links.Count;
                if (gr.N > 0)
                {
                    for (int i = 0; i < c; i++)
                    {
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);

                        KeyValuePair<Int32, Objects.ComputationalElements.Link> kv = model.Collections.Links.Collection.ElementAt(i);
                        var lnk = kv.Value.GetAs<Link>();
                        if (CheckInGroup(gr, lnk))
                        {
                            if (ForzaTrue)
                            {
                                ForzaTrue = false;
                                sw.WriteLine("# ==================================");
                                sw.WriteLine("# Non structural nodes");
                                sw.WriteLine("# ==================================");
                                sw.WriteLine("#");
                                sw.WriteLine("non.structural  ");
                                sw.WriteLine("nod.name x y z");
                            }

                            // Any exception while reading the link's first node or writing its row
                            // is caught and ignored, so that link gets no orientation point line.
                            try
                            {
                                Node nd = (model.Collections.Nodes.Get(lnk.NodeKey1)).GetAs<Node>();

                                // inv for verify
                                Vector3 p = nd.Point + lnk.ReferenceSystemE2;

                                sw.WriteLine(lnk.NodeNonStructuralNameBradevia() + " " + ConvLen(p.X) + " " + ConvLen(p.Y) + " " + ConvLen(p.Z));
                                sw.Flush();
                            }
                            catch { }
                        }
                    }
                }
                sw.WriteLine("# ==================================");
                sw.WriteLine("# ELEMENT.CONNECTIVITY");
                sw.WriteLine("# ==================================");
                sw.WriteLine("#");
                sw.WriteLine("element.connectivity");
                sw.WriteLine("elm.name grp.name nod.name");
                sw.WriteLine("#");

                LogAnalysisEvent_RaiseEvent("Element connectivity..");

                // Each child partition with boundary nodes becomes one connectivity record: its
                // name twice, then each distinct boundary node on its own line. The & at a line
                // end continues the record. The record closes on the node whose running count
                // reaches NumNodesBoundary, the distinct count found in the part table.
                if (gr.ChildrenKeys.Count > 0)
                {
                    GroupNameProperties = "grp.name   \tnodes    symmetric.stiffness";
                    c = gr.ChildrenKeys.Count;
                    for (int i = 0; i < c; i++)
                    {
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);

                        KeyElementTypePair elem = gr.ChildrenKeys.ElementAt(i);

                        GroupObjects partition = model.Collections.Templates[elem.Key] as GroupObjects;
                        if (partition.NumNodesBoundary > 0)
                        {
                            sw.WriteLine("# ==================================");
                            sw.WriteLine("# Partition: " + partition.Name);
                            sw.WriteLine("# ==================================");
                            sw.WriteLine(partition.GetGroupNameBradevia() + " " + partition.GetGroupNameBradevia() + " &");

                            Int32 countNode = 0;
                            Int32 numChildreen = gr.ChildrenKeys.Count;
                            List<Int32> GlobalNodes2 = new List<Int32>();
                            for (int j = 0; j < numChildreen; j++)
                            {
                                KeyElementTypePair elem2 = gr.ChildrenKeys.ElementAt(j);

                                GroupObjects partition2 = model.Collections.Templates[elem2.Key] as GroupObjects;
                                if (partition2.Key != partition.Key)
                                {
                                    GlobalNodes2.AddRange(ModelOperations.FindListNodeBetweenTwoGroups(ref model.Collections, partition, partition2));
                                }
                            }
                            foreach (Int32 nodeNumber in GlobalNodes2.Distinct().ToList())
                            {
                                countNode++;
                                Node nd = (model.Collections.Nodes.Get(nodeNumber)).GetAs<Node>();
                                if (countNode == partition.NumNodesBoundary)
                                    sw.WriteLine(nd.Key);
                                else
                                    sw.WriteLine(nd.Key + " &");
                                sw.Flush();
                            }
                        }
                    }
                }

                // Element connectivity rows follow the single-file format but cover only elements
                // of this group, and each block ends with a "# " line.
                if (gr.N > 0)
                {
                    if (model.Collections.Frames.Collection.Count > 0)
                    {
                        sw.WriteLine("# ==================================");
                        sw.WriteLine("# FRAME ELEMENT.CONNECTIVITY");
                        sw.WriteLine("# ==================================");

                        c = model.Collections.Frames.Count;
                        for (int i = 0; i < c; i++)
                        {
                            ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);

                            KeyValuePair<Int32, Frame> kv = model.Collections.Frames.Collection.ElementAt(i);
                            Frame fr = kv.Value.GetAs<Frame>();

                            if (CheckInGroup(gr, fr))
                            {
                                sw.WriteLine("F" + fr.Key + " " +
                                                    fr.GroupNameBradevia + " " +
                                                    fr.NodeKey1 + " " + fr.NodeKey2 + " " +
                                                    fr.NodeNonStructuralNameBradevia());
                                sw.Flush();
                            }
                        }

                        sw.WriteLine("# ");


                        if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear || An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                        {
                            sw.WriteLine("# ==================================");
                            sw.WriteLine("# LINEAR MASS ELEMENT.CONNECTIVITY");
                            sw.WriteLine("# ==================================");

                            c = model.Collections.Frames.Count;
                            for (int i = 0; i < c; i++)
                            {
                                ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);

                                KeyValuePair<Int32, Frame> kv = model.Collections.Frames.Collection.ElementAt(i);
                                Frame fr = kv.Value.GetAs<Frame>();

                                if (CheckInGroup(gr, fr))
                                {
                                    sw.WriteLine("M" + fr.Key + " " +
                                                        fr.GroupNameLinearMassBradevia + " " +
                                                        fr.NodeKey1 + " " + fr.NodeKey2);
                                    sw.Flush();
                                }
                            }
                            sw.WriteLine("# ");
                        }


                    }
                    if (model.Collections.Links.Collection.Count > 0)
                    {
                        sw.WriteLine("# ==================================");
                        sw.WriteLine("# LINK ELEMENT.CONNECTIVITY");
                        sw.WriteLine("# ==================================");

                        c = model.Collections.Links.Count;
                        for (int i = 0; i < c; i++)
                        {
                            ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);

                            KeyValuePair<Int32, Objects.ComputationalElements.Link> kv = model.Collections.Links.Collection.ElementAt(i);
                            var elem = kv.Value.GetAs<Link>();

                            if (CheckInGroup(gr, elem))
                            {
                                sw.WriteLine("Lk" + elem.Key + " " +
                                                    elem.GroupNameBradevia + " " +
                                                    elem.NodeKey1 + " " + elem.NodeKey2 + " " +
                                                    elem.NodeNonStructuralNameBradevia());
                                sw.Flush();
                            }
                        }
                        sw.WriteLine("# ");
                    }

                    if (model.Collections.Slabs.Collection.Count > 0)
                    {
                        sw.WriteLine("# ==================================");
                        sw.WriteLine("# SLAB ELEMENT.CONNECTIVITY");
                        sw.WriteLine("# ==================================");

                        c = model.Collections.Slabs.Count;
                        for (int i = 0; i < c; i++)
                        {
                            ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);

                            KeyValuePair<Int32, Slab> kv = model.Collections.Slabs.Collection.ElementAt(i);
                            Slab elem = kv.Value.GetAs<Slab>();

                            if (CheckInGroup(gr, elem))
                            {
                                sw.WriteLine("SL" + elem.Key + " " +
                                                    elem.GroupNameBradevia + " " +
                                                    elem.NodeKeys[0] + " " + elem.NodeKeys[1] + " " + elem.NodeKeys[2] + " " + elem.NodeKeys[3]);
                                sw.Flush();
                            }
                        }
                        sw.WriteLine("# ");
                    }
                }
                // Se non sono sul padre stampo i nodi di confine come structural
                if (An.MainGroupKey != gr.Key && model.Collections.Templates.ContainsKey(gr.ParentKey))
                {
                    Objects.Object.GroupObjects Parent = model.Collections.Templates[gr.ParentKey] as Objects.Object.GroupObjects;
                    Objects.Object.GroupObjects Child = gr;
                    if (Child.NumNodesBoundary > 0)
                    {
                        sw.WriteLine("# ==================================");
                        sw.WriteLine("# Partitioned.boundary");
                        sw.WriteLine("# Parent: " + Parent.Name);
                        sw.WriteLine("# Childreen: " + gr.Name);
                        sw.WriteLine("# ==================================");
                        sw.WriteLine("partitioned.boundary");
                        sw.WriteLine("parent.rank = " + Parent.ParentRank);
                        sw.WriteLine("nod.name");

                        //Analizzo punti di confine

                        LogAnalysisEvent_RaiseEvent("Partitioned boundary..");

                        Int32 countNode = 0;
                        Int32 numChildreen = Parent.ChildrenKeys.Count;
                        List<Int32> GlobalNodes2 = new List<Int32>();
                        for (int j = 0; j < numChildreen; j++)
                        {
                            ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j) / numChildreen) * 100);

                            KeyElementTypePair elem2 = Parent.ChildrenKeys.ElementAt(j);

                            GroupObjects partition2 = model.Collections.Templates[elem2.Key] as GroupObjects;
                            if (partition2.Key != Child.Key)
                            {
                                GlobalNodes2.AddRange(ModelOperations.FindListNodeBetweenTwoGroups(ref model.Collections, Child, partition2));
                            }
                        }
                        // Distinct keeps each shared node once, for example [7, 8, 8] becomes [7,
                        // 8].
                        GlobalNodes2 = GlobalNodes2.Distinct().ToList();
                        foreach (Int32 nodeNumber in GlobalNodes2)
                        {
                            countNode++;
                            Node nd = (model.Collections.Nodes.Get(nodeNumber)).GetAs<Node>();

                            sw.WriteLine(nd.Key);
                            sw.Flush();
                        }
                        // The count appears only as a comment line, after the node names.
                        sw.WriteLine("# Num.nodes = " + countNode);
                        sw.WriteLine("# ");
                    }
                }

                // Restraints of this group: the header goes out before the first matching
                // restraint, and only node-type restraints write a row. The "# " separator is
                // written whenever the model has restraints, even when none matched.
                if (model.Collections.Restraints.Count > 0)
                {
                    ForzaTrue = true;
                    c = model.Collections.Restraints.Count;
                    if (gr.N > 0)
                    {
                        for (int i = 0; i < c; i++)
                        {
                            ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);

                            var kv = model.Collections.Restraints.Collection.ElementAt(i);
                            Restraint sup = kv.Value.GetAs<Restraint>();
                            if (CheckInGroup(gr, sup))
                            {
                                if (ForzaTrue)
                                {
                                    ForzaTrue = false;
                                    sw.WriteLine("# ==================================");
                                    sw.WriteLine("# RESTRAINTS ELEMENT.CONNECTIVITY");
                                    sw.WriteLine("# ==================================");
                                    sw.WriteLine("restraints");
                                    sw.WriteLine("nod.name direction");

                                    LogAnalysisEvent_RaiseEvent("Restraints..");

                                }

                                if (sup.Type == TypeRestraintEnum.Node)
                                {
                                    sw.WriteLine(sup.NodeKey1 + " " + sup.restrainBradevia(Ax, Ay, Az));
                                    sw.Flush();
                                }
                            }
                        }
                    }
                    sw.WriteLine("# ");
                }

                if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear)
                {
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# INTEGRATION SCHEMES");
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("#");

                    sw.WriteLine("integration.scheme");
                    switch (An.BradeviaIntegrationScheme)
                    {
                        case BradeviaIntegrationSchemeEnum.Newmark:
                            sw.WriteLine("scheme = newmark");
                            sw.WriteLine("beta = " + ConvPure(An.DynamicBeta));
                            sw.WriteLine("gamma = " + ConvPure(An.DynamicGamma));
                            break;
                        case BradeviaIntegrationSchemeEnum.HHT:
                            sw.WriteLine("scheme = hilber.hughes.taylor");
                            sw.WriteLine("alpha = " + ConvPure(An.DynamicAlfa));
                            break;
                    }

                    LogAnalysisEvent_RaiseEvent("Linear curves..");


                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# LINEAR CURVES");
                    sw.WriteLine("# ==================================");

                    // Creo curve per i carichi

                    sw.WriteLine("linear.curves");

                    // Same start time as in MakeFileDat, taken from the value that the entry
                    // overload computed once.
                    sw.WriteLine("start.time = " + start_time.Value.ToString().Replace(",", "."));

                    if (Ax == true)
                    {
                        sw.WriteLine("#");
                        sw.WriteLine("crv.name = ex");
                        sw.WriteLine("file = " + Path.GetFileName(fileAccX));
                        sw.WriteLine("first.line = 1");
                        sw.WriteLine("last.line = " + Convert.ToString(len));
                        sw.WriteLine("format = (1x,2(e15.7,1x))");
                    }

                    if (Ay == true)
                    {
                        sw.WriteLine("#");
                        sw.WriteLine("crv.name = ey");
                        sw.WriteLine("file = " + Path.GetFileName(fileAccY));
                        sw.WriteLine("first.line = 1");
                        sw.WriteLine("last.line = " + Convert.ToString(len));
                        sw.WriteLine("format = (1x,2(e15.7,1x))");
                    }

                    if (Az == true)
                    {
                        sw.WriteLine("#");
                        sw.WriteLine("crv.name = ez");
                        sw.WriteLine("file = " + Path.GetFileName(fileAccZ));
                        sw.WriteLine("first.line = 1");
                        sw.WriteLine("last.line = " + Convert.ToString(len));
                        sw.WriteLine("format = (1x,2(e15.7,1x))");
                    }
                    sw.WriteLine("#");


                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# EQUILIBRIUM STAGES");
                    sw.WriteLine("# ==================================");

                    sw.WriteLine("# End of stage has to be within the end of the curve, check for it.");
                    sw.WriteLine("equilibrium.stages");
                    sw.WriteLine("end.of.stage    steps");

                    LogAnalysisEvent_RaiseEvent("Equilibrium stages..");

                    StageItem currStage;
                    for (int i = 0; i < An.StageItems.Values.Count; i++)
                    {
                        currStage = An.StageItems.Values.ElementAt(i);
                        sw.WriteLine(ConvPure(currStage.EndOfStages) + " " + ConvPure(currStage.Steps));
                    }
                    sw.WriteLine("#");
                }

                if (An.AnalysisTypeEnum != TypeAnalysisEnum.Modal)
                {
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# applied.loading");
                    sw.WriteLine("# ==================================");


                    {
                        // ApplyLoadFree records whether any load row was written in this file, and
                        // decides below whether the zero-load fallback is needed.
                        Boolean ApplyLoadFree = false;

                        ForzaTrue = true;
                        GroupNameProperties = "";

                        Int32 count = 1;
                        Int32 totalcount = analysisSequence.Count;
                        // For DynamicNonLinear, only the root of the chain (the last entry) is
                        // written; other kinds replay the whole chain from the root down to An.
                        // Example: a two-entry chain writes steps 1 and 0 for StaticNonLinear and
                        // only step 1 for DynamicNonLinear.
                        var startIdx = An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear ? totalcount - 1 : 0;
                        for (int ctr = totalcount - 1; ctr >= startIdx; ctr--)
                        {
                            // The load kind and element header are written again for each step
                            // of the chain, so proportional loads get their own block.
                            Boolean ForzaStep = true;
                            Int32 analysisId = analysisSequence[ctr].AnalysisKey;
                            Int32 combinationId = analysisSequence[ctr].CombinationKey;
                            Analysis analysisPushOver = AllAnalyses[analysisId];
                            // Loads are regenerated per step only for chains of two or more. A
                            // single analysis uses the loads generated once by the entry overload.
                            if (totalcount > 1)
                            {
                                PrepareModelForAnalysis(model.Collections, analysisPushOver, combinationId, PathSessionDir);
                            }

                            //Give a name and decide which data to use
                            Int32 ForzaSiNo = 1;
                            Int32 UniversalSiNo = 1;
                            Int32 DynamicsSiNo = 1;
                            if (An.AnalysisTypeEnum == TypeAnalysisEnum.StaticNonLinear)
                            {
                                if (UniversalSiNo + ForzaSiNo + DynamicsSiNo > 0)
                                    if (count == 1 && totalcount > 1)
                                        GroupNameProperties = "initial.loads";
                                    else
                                        GroupNameProperties = "proportional.loads";
                            }
                            else if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear)
                            {
                                // For DynamicNonLinear, initial.loads is set only when id is not
                                // 0. The main group's file keeps the empty string and writes a
                                // blank kind line before its first load.
                                if (UniversalSiNo + ForzaSiNo + DynamicsSiNo > 0)
                                    if (id != 0)
                                        GroupNameProperties = "initial.loads";
                            }
                            // Logged for every step, even when the kind is empty.
                            LogAnalysisEvent_RaiseEvent("applied.loading (" + GroupNameProperties + ") - loads from analysis: " + An.Name);

                            // Frame
                            if (gr.N > 0 && ForzaSiNo > 0)
                            {
                                LogAnalysisEvent_RaiseEvent("applied.loading - frame loads");
                                c = model.Collections.Frames.Count;
                                for (int i = 0; i < c; i++)
                                {
                                    ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);

                                    KeyValuePair<Int32, Frame> kv = model.Collections.Frames.Collection.ElementAt(i);
                                    Frame fr = kv.Value.GetAs<Frame>();

                                    if (CheckInGroup(gr, fr))
                                    {
                                        Vector3 force = new Vector3(Convert.ToSingle(fr.Qx1), Convert.ToSingle(fr.Qy1), Convert.ToSingle(fr.Qz1));
                                        if (force.Length() > 0)
                                        {
                                            // ForzaTrue writes the applied.loading keyword once
                                            // per file, before the first load of any kind.
                                            // ForzaStep writes the kind and column header once per
                                            // chain step. The text after # on the keyword lines is
                                            // written as a trailing comment.
                                            if (ForzaTrue)
                                            {
                                                ForzaTrue = false;
                                                sw.WriteLine("applied.loading #2995 ");
                                            }
                                            if (ForzaStep)
                                            {
                                                ForzaStep = false;
                                                sw.WriteLine(GroupNameProperties);
                                                sw.WriteLine("elm.name type value");
                                            }

                                            force = fr.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(force);
                                            ApplyLoadFree = true;
                                            sw.WriteLine("F" + fr.Key + " udl1 " + ConvForcePerLen(force.X) + " " + ConvForcePerLen(force.Y) + " " + ConvForcePerLen(force.Z));
                                        }
                                    }
                                }
                            }
                            // Slab
                            if (gr.N > 0 && UniversalSiNo > 0)
                            {
                                LogAnalysisEvent_RaiseEvent("applied.loading - slab loads");

                                c = model.Collections.Slabs.Count;
                                for (int i = 0; i < c; i++)
                                {
                                    ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);
                                    KeyValuePair<Int32, Slab> kv = model.Collections.Slabs.Collection.ElementAt(i);
                                    Slab slab = kv.Value.GetAs<Slab>();
                                    if (CheckInGroup(gr, slab))
                                    {
                                        Vector3 surfaceForce = new Vector3(Convert.ToSingle(slab.Qx), Convert.ToSingle(slab.Qy), Convert.ToSingle(slab.Qz));
                                        if (surfaceForce.Length() > 0)
                                        {
                                            if (ForzaTrue)
                                            {
                                                ForzaTrue = false;
                                                sw.WriteLine("applied.loading  #3035 ");
                                            }
                                            if (ForzaStep)
                                            {
                                                ForzaStep = false;
                                                sw.WriteLine(GroupNameProperties);
                                                sw.WriteLine("elm.name type value");
                                            }

                                            surfaceForce = slab.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(surfaceForce);
                                            ApplyLoadFree = true;
                                            sw.WriteLine("SL" + slab.Key + " udl1 " + ConvForcePerSurface(surfaceForce.X) + " " + ConvForcePerSurface(surfaceForce.Y) + " " + ConvForcePerSurface(surfaceForce.Z));
                                        }
                                    }
                                }
                            }
                            // Nodes
                            if (gr.N > 0 && DynamicsSiNo > 0)
                            {
                                Boolean ForzaNodT = true;
                                c = model.Collections.NodeC.Count;
                                LogAnalysisEvent_RaiseEvent("applied.loading - node loads");

                                for (int i = 0; i < c; i++)
                                {
                                    ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);

                                    var kv = model.Collections.NodeC.Collection.ElementAt(i);
                                    NodeC nc = kv.Value.GetAs<NodeC>();

                                    if (IsNodeCinGroup(model, nc, gr))
                                    {
                                        if (nc.P.Max() != 0 || nc.P.Min() != 0)
                                        {
                                            ApplyLoadFree = true;

                                            // When the first load of the file is a nodal one, this
                                            // block writes the keyword, the kind and the nodal
                                            // column header together. It also clears ForzaNodT so
                                            // they are not repeated for the next node.
                                            if (ForzaTrue)
                                            {
                                                ForzaTrue = false;
                                                ForzaNodT = false;
                                                sw.WriteLine("applied.loading  # 3076 ");
                                                sw.WriteLine(GroupNameProperties);
                                                sw.WriteLine("nod.name direction type value");
                                            }

                                            if (ForzaNodT)
                                            {
                                                ForzaNodT = false;
                                                sw.WriteLine(GroupNameProperties);
                                                sw.WriteLine("nod.name direction type value");
                                            }

                                            if (nc.P[0] != 0)
                                                sw.WriteLine(nc.NodeKey + " x force " + ConvForce(nc.P[0]));

                                            if (nc.P[1] != 0)
                                                sw.WriteLine(nc.NodeKey + " y force " + ConvForce(nc.P[1]));

                                            if (nc.P[2] != 0)
                                                sw.WriteLine(nc.NodeKey + " z force " + ConvForce(nc.P[2]));

                                            if (nc.P[3] != 0)
                                                sw.WriteLine(nc.NodeKey + " rx force " + ConvMoment(nc.P[3]));

                                            if (nc.P[4] != 0)
                                                sw.WriteLine(nc.NodeKey + " ry force " + ConvMoment(nc.P[4]));

                                            if (nc.P[5] != 0)
                                                sw.WriteLine(nc.NodeKey + " rz force " + ConvMoment(nc.P[5]));

                                        }
                                    }
                                }
                            }
                            count++;
                        }
                        //RESTRAINS: solo carichi dinamici
                        if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear)
                        {
                            if (model.Collections.Restraints.Count > 0)
                            {
                                // Dynamic loads for restraints of this group: the dynamic.loads
                                // header goes out before the first node restraint, and every such
                                // restraint sets ApplyLoadFree.
                                ForzaTrue = true;

                                c = model.Collections.Restraints.Count;
                                for (int i = 0; i < c; i++)
                                {
                                    ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i) / c) * 100);

                                    var kv = model.Collections.Restraints.Collection.ElementAt(i);
                                    var sup = kv.Value.GetAs<Restraint>();
                                    if (CheckInGroup(gr, sup))
                                    {
                                        if (sup.Type == TypeRestraintEnum.Node)
                                        {
                                            if (ForzaTrue)
                                            {
                                                ForzaTrue = false;
                                                sw.WriteLine("dynamic.loads");
                                                sw.WriteLine("nod.name   direction   type   crv.name   value");
                                            }

                                            ApplyLoadFree = true;

                                            var dl = An.DynamicLoads.Values.ElementAt(0);
                                            if (Ax == true)
                                                sw.WriteLine(sup.NodeKey1 + "   x   a  ex " + dl.ScaleFactor.ToString());

                                            if (Ay == true)
                                                sw.WriteLine(sup.NodeKey1 + "   y   a  ey " + dl.ScaleFactor.ToString());

                                            if (Az == true)
                                                sw.WriteLine(sup.NodeKey1 + "   z   a  ez " + dl.ScaleFactor.ToString());

                                            sw.Flush();
                                        }
                                    }
                                }
                            }
                        }

                        // i carichi non sono stati eseguiti 
                        // Imposizione fittizia a zero
                        if (ApplyLoadFree == false && An.AnalysisTypeEnum == TypeAnalysisEnum.StaticNonLinear && id == 0)
                        {
                            // A static nonlinear main file with no load row gets a
                            // proportional.loads block holding a single zero z force on the first
                            // structural node written, so the file still has a loading definition.
                            // When no structural node was written, only an error message is logged
                            // and the block has no rows.
                            sw.WriteLine("applied.loading ");
                            sw.WriteLine("# Apply a zero fictiocious load");
                            sw.WriteLine("proportional.loads");
                            sw.WriteLine("nod.name direction type value");

                            // se non c'è sollecitazione metto un punto z nullo che non influenza la deformazione statica
                            if (GlobalNodes.Count > 0)
                            {
                                sw.WriteLine(GlobalNodes.First() + " z force 0");
                            }
                            else
                            {
                                this.LogAnalysisEvent_RaiseEvent("Error100 in applied.loading definition: unable to find a structural node in order to apply a zero ficticious load");
                            }
                        }


                        if (An.AnalysisTypeEnum == TypeAnalysisEnum.StaticNonLinear)
                        {
                            sw.WriteLine("#------------------------------------------------");
                            sw.WriteLine("# Phases");
                            sw.WriteLine("#------------------------------------------------");

                            // Same phase grouping as in MakeFileDat: a header is written each time
                            // the phase kind switches.
                            sw.WriteLine("phases");
                            Boolean switchLoadControl = true;
                            Boolean switchDisplacementControl = true;
                            foreach (BradeviaPhaseItem currPhase in An.BradeviaPhases.Values)
                            {
                                switch (currPhase.Phase)
                                {
                                    case BradeviaPhaseTypeEnum.Force:
                                        if (switchLoadControl)
                                        {
                                            switchDisplacementControl = true;
                                            switchLoadControl = false;
                                            sw.WriteLine("load.control");
                                            sw.WriteLine("increment path steps");
                                        }
                                        sw.WriteLine(ConvPure(currPhase.Increment) + " " + currPhase.GetPath() + " " + currPhase.Steps);
                                        break;
                                    case BradeviaPhaseTypeEnum.Displacement:
                                        if (switchDisplacementControl)
                                        {
                                            switchLoadControl = true;
                                            switchDisplacementControl = false;
                                            sw.WriteLine("displacement.control");
                                            sw.WriteLine("nod.name dire increment path steps");
                                        }

                                        ModelPoint mPoint = model.Collections.ModelPoints.Get(currPhase.ModelPointKey) as ModelPoint;

                                        if (mPoint.ElementType == ElementTypeEnum.Node)
                                        {
                                            Node node = (model.Collections.Nodes.Get(mPoint.ElementKey)).GetAs<Node>();

                                            sw.WriteLine(node.Key + " " + currPhase.DirectionName + " " + ConvPure(currPhase.Increment) + " " + currPhase.GetPath() + " " + ConvPure(currPhase.Steps));
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }

                // The eigen block is written for Modal without the early return of MakeFileDat.
                // The file is still closed in finally, and the recursion into child groups still
                // runs.
                if (An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                {
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# EIGEN PROBLEM ");
                    sw.WriteLine("# ==================================");
                    sw.WriteLine(" lanczos");
                    sw.WriteLine("number = 3");
                    sw.WriteLine("w.min = 0");
                    sw.WriteLine("w.max = 1.e10");
                    sw.WriteLine("shift = 0");
                    sw.WriteLine("steps = 100");
                    sw.WriteLine(" ");
                    sw.WriteLine("end");
                }

                // nv is 1, so the partitioned decks get the first of the two solver lines.
                Int32 nv = 1;
                if (An.AnalysisTypeEnum != TypeAnalysisEnum.Modal)
                {
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# Solution of the equations ");
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("#");
                    sw.WriteLine("#");
                    sw.WriteLine("solution.of.equations");
                    if (nv != 0)
                        sw.WriteLine("solver = mumps # MUMPS = Multifrontal Massively Parallel sparse direct Solver");
                    else
                        sw.WriteLine("solver = frontal");

                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# iterative.strategy");
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("#");
                    sw.WriteLine("iterative.strategy");
                    sw.WriteLine("#");
                    sw.WriteLine("number.of.iterations = " + An.MaxIterations);
                    sw.WriteLine("initial.reformations = " + An.InitialReformations);
                    sw.WriteLine("step.reduction = " + An.StepReduction);
                    sw.WriteLine("divergence.iteration = " + An.DivergenceIteration);
                    sw.WriteLine("maximum.convergence = " + An.MaximumConvergence);
                    sw.WriteLine("#");

                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# convergence.criteria");
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("convergence.criteria  ");

                    sw.WriteLine("tolerance = " + ConvPure(An.ConvergenceTolerance));
                    switch (An.BradeviaConvergenceCriteria)
                    {
                        case ConvegenceCriteriaEnum.ForceMoment:
                            sw.WriteLine("force.ref = " + ConvPure(An.ConvergenceToleranceForce));
                            sw.WriteLine("moment.ref = " + ConvPure(An.ConvergenceToleranceMoment));
                            break;
                        case ConvegenceCriteriaEnum.DispRotation:
                            sw.WriteLine("displacement.ref = " + ConvPure(An.ConvergenceToleranceDisplacement));
                            sw.WriteLine("rotation.ref = " + ConvPure(An.ConvergenceToleranceRotation));
                            break;
                        case ConvegenceCriteriaEnum.Work:
                            sw.WriteLine("work.ref = " + ConvPure(An.WorkReference));
                            break;
                    }

                    // maximum.tolerance is written behind # here, so unlike in MakeFileDat it is
                    // not an active setting.
                    sw.WriteLine("# maximum.tolerance = " + ConvPure(An.MaximumTolerance));
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("# output");
                    sw.WriteLine("# ==================================");
                    sw.WriteLine("#");
                    sw.WriteLine("output");


                    switch (An.AnalysisTypeEnum)
                    {
                        case TypeAnalysisEnum.StaticLinear:
                        case TypeAnalysisEnum.StaticNonLinear:
                        case TypeAnalysisEnum.DynamicNonLinear:
                        case TypeAnalysisEnum.BucklingBranchSwitchingBradevia:
                            sw.Write("frequency " + An.OutputFrequency);
                            if (An.hasStress) { sw.Write(" stress"); }
                            if (An.LocalDisplacement) { sw.Write(" local"); }
                            break;
                        case TypeAnalysisEnum.Modal:
                            sw.WriteLine("eige " + ConvPure(An.NumberOfEigenModes));
                            break;
                    }
                    sw.WriteLine(" ");
                    sw.WriteLine("end");
                }
            }
            finally
            {
                if (sw != null)
                    sw.Dispose();
            }

            // The index advances only after this file is closed. Children therefore get higher
            // numbers than their parent, whose ParentRank was fixed at the top.
            id++;

            // Children are written in ChildrenKeys order, each followed by its whole subtree
            // before the next sibling.
            foreach (KeyElementTypePair elem in gr.ChildrenKeys)
            {
                MakeFileDatPartition(ref id, model, AllAnalyses, LoadFunctions, An, Combination, PathSessionDir, filename, fileAccX, fileAccY, fileAccZ, Ax, Ay, Az, len, start_time, elem.Key);
            }
        }
        #endregion scrivi file DAT

        #region FILE ACCELEROGRAMMA


        /// <summary>
        /// Writes the base acceleration records for a DynamicNonLinear analysis into three text
        /// files next to the deck, one each for X, Y and Z. It reports whether each file has rows,
        /// the row count and the start time. For any other kind no file is written, the lengths are
        /// 0, the flags are false and start_time is null. Each file chains all dynamic loads of the
        /// analysis one after another in time, scaling each value by its load's ScaleFactor.
        /// </summary>
        private void WriteAccelerogrammi(Model model, Analysis An, string filename, out bool Ax, out bool Ay, out bool Az, out string fileAccX, out string fileAccY, out string fileAccZ, out Int32 lenX, out double? start_time)
        {
            start_time = null;

            // Writing accelerogram for analysis transient analysis only

            string directoryName = Path.GetDirectoryName(filename);
            // The names depend only on the analysis key, so every combination and every partition
            // file of the same analysis points at the same three files.
            fileAccX = directoryName + "\\ex_record" + An.Key.ToString() + ".txt";
            fileAccY = directoryName + "\\ey_record" + An.Key.ToString() + ".txt";
            fileAccZ = directoryName + "\\ez_record" + An.Key.ToString() + ".txt";
            lenX = 0;
            Int32 lenY = 0, lenZ = 0;
            if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear)
            {
                double Time = 0;


                using (StreamWriter stmW = new StreamWriter(fileAccX, false))
                {
                    lenX = 0;
                    // Each dynamic load contributes all points of its load function, shifted in
                    // time by the end time of the loads before it.
                    for (int x = 0; x < An.DynamicLoads.Values.Count; x++)
                    {
                        DynamicLoad load = An.DynamicLoads.Values.ElementAt(x);
                        LoadDynamicFunction accs = model.Collections.Templates[load.LoadFunctionKey] as LoadDynamicFunction;

                        // GetDir gives the column of the load function that holds the X component,
                        // which is passed to GetValue and GetValueString.
                        int index = accs.GetDir(DirectionEnum.X);

                        for (int y = 0; y < accs.Values.Count; y++)
                        {
                            var data = accs.Values.ElementAt(y);
                            // Times are shifted by the accumulated end time and rounded to five
                            // decimals. Example: after a first function ending at 10.0, a second
                            // with points 0.0 and 0.01 writes them at 10.0 and 10.01.
                            double Tiime = Math.Round(Time + data.Time, 5);
                            // start_time is the negated first positive shifted time of the X
                            // record, for example -0.01 when the times run 0.0, 0.01. It stays
                            // null when no time is positive, and only the X loop sets it.
                            if (start_time == null && Tiime > 0.0)
                            {
                                start_time = -Tiime;
                            }
                            // Two spaces before a negative number and three before others keep the
                            // columns aligned, since the minus sign takes the missing place. The
                            // same rule applies to the value column.
                            if (Tiime < 0.0)
                            {
                                stmW.Write("  ");
                            }
                            else
                            {
                                stmW.Write("   ");
                            }
                            stmW.Write(data.GetTimeString(Tiime));
                            if (data.GetValue(index) < 0)
                            {
                                stmW.Write("  ");
                            }
                            else
                            {
                                stmW.Write("   ");
                            }
                            stmW.WriteLine(data.GetValueString(index, load.ScaleFactor));
                            lenX++;
                        }
                        // The running offset grows by the last point's time of this function, so
                        // Values must not be empty, or Last throws.
                        Time += accs.Values.Last().Time;
                    }
                }
                // The Y and Z records repeat the X procedure with their own direction column and a
                // fresh time offset, but do not touch start_time.
                Time = 0;
                using (StreamWriter stmW = new StreamWriter(fileAccY, false))
                {
                    lenY = 0;
                    for (int x = 0; x < An.DynamicLoads.Count; x++)
                    {
                        DynamicLoad load = An.DynamicLoads.Values.ElementAt(x);
                        LoadDynamicFunction accs = model.Collections.Templates[load.LoadFunctionKey] as LoadDynamicFunction;

                        int index = accs.GetDir(DirectionEnum.Y);

                        for (int y = 0; y < accs.Values.Count; y++)
                        {
                            var data = accs.Values.ElementAt(y);
                            double Tiime = Math.Round(Time + data.Time, 5);

                            if (Tiime < 0.0)
                            {
                                stmW.Write("  ");
                            }
                            else
                            {
                                stmW.Write("   ");
                            }
                            stmW.Write(data.GetTimeString(Tiime));
                            if (data.GetValue(index) < 0)
                            {
                                stmW.Write("  ");
                            }
                            else
                            {
                                stmW.Write("   ");
                            }
                            stmW.WriteLine(data.GetValueString(index, load.ScaleFactor));
                            lenY++;
                        }
                        Time += accs.Values.Last().Time;
                    }
                }
                Time = 0;

                using (StreamWriter stmW = new StreamWriter(fileAccZ, false))
                {
                    lenZ = 0;
                    for (int x = 0; x < An.DynamicLoads.Count; x++)
                    {
                        DynamicLoad load = An.DynamicLoads.Values.ElementAt(x);
                        LoadDynamicFunction accs = model.Collections.Templates[load.LoadFunctionKey] as LoadDynamicFunction;

                        int index = accs.GetDir(DirectionEnum.Z);

                        for (int y = 0; y < accs.Values.Count; y++)
                        {
                            var data = accs.Values.ElementAt(y);
                            double Tiime = Math.Round(Time + data.Time, 5);

                            if (Tiime < 0.0)
                            {
                                stmW.Write("  ");
                            }
                            else
                            {
                                stmW.Write("   ");
                            }
                            stmW.Write(data.GetTimeString(Tiime));
                            if (data.GetValue(index) < 0)
                            {
                                stmW.Write("  ");
                            }
                            else
                            {
                                stmW.Write("   ");
                            }
                            stmW.WriteLine(data.GetValueString(index, load.ScaleFactor));
                            lenZ++;
                        }
                        Time += accs.Values.Last().Time;
                    }
                }

            }

            // Each flag is true when its file got rows. All three loops walk the same loads and
            // points, so the three counts come out equal and the flags are set together.
            Ax = lenX > 0;
            Ay = lenY > 0;
            Az = lenZ > 0;
            return;
        }
        #endregion FILE ACCELEROGRAMMA


        #region tentativo migliorane

        /// <summary>
        /// A computational node belongs to the group when at least one of its slave elements does.
        /// The search runs in parallel with the configured degree. FirstOrDefault yields a default
        /// pair with key 0 when none matches, so the key test also treats a match whose key is 0 or
        /// negative as no match.
        /// </summary>
        private bool IsNodeCinGroup(Model model, NodeC nc, GroupObjects gr)
        {
            var slaveKey = nc.SlaveElements.AsParallel().WithDegreeOfParallelism(DefaultValues.SolverParallelismDegree)
                .FirstOrDefault(x => CheckElementInCollection(gr, model, x)).Key;
            return slaveKey > 0;
        }

        /// <summary>
        /// Resolves the element by key and type in the collections and compares its group key with
        /// the group's key. Reading KeyGroupObjects throws if TryGetElement returns null.
        /// </summary>
        private bool CheckElementInCollection(GroupObjects gr, Model model, KeyElementTypePair x)
        {
            var key = model.Collections.TryGetElement(x.Key, x.Value).KeyGroupObjects;
            return key == gr.Key;
        }

        /// <summary>
        /// Membership test for elements already in hand: true when the element's KeyGroupObjects
        /// equals the group's key.
        /// </summary>
        private bool CheckInGroup(GroupObjects gr, Element el)
        {
            var key = el.KeyGroupObjects;
            return key == gr.Key;
        }

        #endregion tentativo migliorane

        #region GroupName
        /// <summary>
        /// Name for a new beam group: the number after GrB is the list size plus one, for example
        /// GrB3 when two beam groups exist.
        /// </summary>
        private string GetGroupNameBeam(List<string> GroupNames)
        {
            return "GrB" + (GroupNames.Count + 1).ToString();
        }

        /// <summary>
        /// Name of an existing beam group at a zero-based position. Index 0 gives GrB1, matching
        /// the number given when that group was added.
        /// </summary>
        private string GetGroupNameBeam(int index)
        {
            return "GrB" + (index + 1).ToString();
        }

        /// <summary>
        /// Finds or creates the beam group for a frame. The key is the frame's TypeBradevia text
        /// plus the row text. An existing key gives the frame that group's name by position; a new
        /// key gets the next name, is added and is written as a row. type.of.element and the column
        /// header are written only for the first group or when the type differs from the last group
        /// added. Example: qel3 SEC1, qel3 SEC1, cbp3 SEC2 gives GrB1, GrB1, then a cbp3 header and
        /// GrB2.
        /// </summary>
        private void SetGroupNameBeam(ref List<string> GroupNames, ref Frame f, string headerTable, string groupNameProperties, StreamWriter writer)
        {
            var fType = f.TypeBradevia.ToString();
            var groupSearch = fType + " " + groupNameProperties;
            var foundIndex = GroupNames.FindIndex(x => x == groupSearch);
            if (foundIndex < 0)
            {
                if (GroupNames.Count == 0 ||
                    fType != GroupNames.LastOrDefault().Split(' ').First())
                {
                    writer.WriteLine("type.of.element = " + fType);
                    writer.WriteLine(headerTable);
                }
                f.GroupNameBradevia = GetGroupNameBeam(GroupNames);
                GroupNames.Add(groupSearch);
                writer.WriteLine(f.GroupNameBradevia + " " + groupNameProperties);
            }
            else
            {
                f.GroupNameBradevia = GetGroupNameBeam(foundIndex);
            }
            // Of the four group setters, only the beam version flushes the writer after each call.
            writer.Flush();
        }

        /// <summary>
        /// Name for a new mass group, the list size plus one after GrLM.
        /// </summary>
        private string GetGroupNameLinearMass(List<string> GroupNames)
        {
            return "GrLM" + (GroupNames.Count + 1).ToString();
        }

        /// <summary>
        /// Name of an existing mass group at a zero-based position, so index 0 gives GrLM1.
        /// </summary>
        private string GetGroupNameLinearMass(int index)
        {
            return "GrLM" + (index + 1).ToString();
        }

        /// <summary>
        /// Same find-or-create logic as for beams, with the fixed element type cbm3 and GrLM names
        /// stored in GroupNameLinearMassBradevia. Because the type never changes, the header pair
        /// is written only for the first mass group after the list is cleared.
        /// </summary>
        private void SetGroupNameLinearMass(ref List<string> GroupNames, ref Frame f, string headerTable, string groupNameProperties, StreamWriter writer)
        {
            var fType = "cbm3";
            var groupSearch = fType + " " + groupNameProperties;
            var foundIndex = GroupNames.FindIndex(x => x == groupSearch);
            if (foundIndex < 0)
            {
                if (GroupNames.Count == 0 ||
                    fType != GroupNames.LastOrDefault().Split(' ').First())
                {
                    writer.WriteLine("type.of.element = " + fType);
                    writer.WriteLine(headerTable);
                }
                f.GroupNameLinearMassBradevia = GetGroupNameLinearMass(GroupNames);
                GroupNames.Add(groupSearch);
                writer.WriteLine(f.GroupNameLinearMassBradevia + " " + groupNameProperties);
            }
            else
            {
                f.GroupNameLinearMassBradevia = GetGroupNameLinearMass(foundIndex);
            }
        }

        /// <summary>
        /// Name for a new link group, the list size plus one after GrL.
        /// </summary>
        private string GetGroupNameLink(List<string> GroupNames)
        {
            return "GrL" + (GroupNames.Count + 1).ToString();
        }

        /// <summary>
        /// Name of an existing link group at a zero-based position, so index 0 gives GrL1.
        /// </summary>
        private string GetGroupNameLink(int index)
        {
            return "GrL" + (index + 1).ToString();
        }

        /// <summary>
        /// Same find-or-create logic for links, typed by LinkType. A change of link type between
        /// new groups starts a new type.of.element section with the column header.
        /// </summary>
        private void SetGroupNameLink(ref List<string> GroupNames, ref Link lnk, string headerTable, string groupNameProperties, StreamWriter writer)
        {
            var lnkType = lnk.LinkType.ToString();
            var groupSearch = lnkType + " " + groupNameProperties;
            var foundIndex = GroupNames.FindIndex(x => x == groupSearch);
            if (foundIndex < 0)
            {
                if (GroupNames.Count == 0 ||
                    lnkType != GroupNames.LastOrDefault().Split(' ').First())
                {
                    writer.WriteLine("type.of.element = " + lnkType);
                    writer.WriteLine(headerTable);
                }
                lnk.GroupNameBradevia = GetGroupNameLink(GroupNames);
                GroupNames.Add(groupSearch);
                writer.WriteLine(lnk.GroupNameBradevia + " " + groupNameProperties);
            }
            else
            {
                lnk.GroupNameBradevia = GetGroupNameLink(foundIndex);
            }
        }

        /// <summary>
        /// Name for a new slab group, the list size plus one after Slb.
        /// </summary>
        private string GetGroupNameSlabs(List<string> GroupNames)
        {
            return "Slb" + (GroupNames.Count + 1).ToString();
        }

        /// <summary>
        /// Name of an existing slab group at a zero-based position, so index 0 gives Slb1.
        /// </summary>
        private string GetGroupNameSlabs(int index)
        {
            return "Slb" + (index + 1).ToString();
        }

        /// <summary>
        /// Same find-or-create logic for slabs with the fixed type csl4, so the header pair appears
        /// once per cleared list.
        /// </summary>
        private void SetGroupNameSlabs(ref List<string> GroupNames, ref Slab slb, string headerTable, string groupNameProperties, StreamWriter writer)
        {
            var slbType = "csl4";
            var groupSearch = slbType + " " + groupNameProperties;
            var foundIndex = GroupNames.FindIndex(x => x == groupSearch);
            if (foundIndex < 0)
            {
                if (GroupNames.Count == 0 ||
                    slbType != GroupNames.LastOrDefault().Split(' ').First())
                {
                    writer.WriteLine("type.of.element = " + slbType);
                    writer.WriteLine(headerTable);
                }
                slb.GroupNameBradevia = GetGroupNameSlabs(GroupNames);
                GroupNames.Add(groupSearch);
                writer.WriteLine(slb.GroupNameBradevia + " " + groupNameProperties);
            }
            else
            {
                slb.GroupNameBradevia = GetGroupNameSlabs(foundIndex);
            }
        }
        #endregion GroupName

        // conversione
        #region MetodiPerConversioneSignificatoCodice

        #region float converter

        string ConvPure(float val)
        {
            // Every converter turns a value in base units into text in the unit set held by unit,
            // for one physical dimension, passing false, 7 and the F format to
            // ConvertFromBaseToString. Commas are then swapped for dots, so the decimal separator
            // does not depend on the culture.
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.Pure, false, 7, "F").Replace(',', '.');
        }

        string ConvPure(double val)
        {
            // The double overload narrows to float first, so extra double precision is rounded
            // away before formatting.
            return ConvPure(Convert.ToSingle(val));
        }

        string ConvForcePerLen(float val)
        {
            // Force per length, used for the frame udl1 components after rotation to global axes.
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.ForcePerLen, false, 7, "F").Replace(',', '.');
        }

        string ConvForcePerSurface(float val)
        {
            // Force per surface, used for the slab udl1 components.
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.ForcePerSurface, false, 7, "F").Replace(',', '.');
        }

        string ConvForce(float val)
        {
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.Force, false, 7, "F").Replace(',', '.');
        }

        string ConvForce(double val)
        {
            // Double forces are narrowed to float before conversion, as in ConvPure.
            return unit.ConvertFromBaseToString(Convert.ToSingle(val), DimensionalFigureEnum.Force, false, 7, "F").Replace(',', '.');
        }

        string ConvMoment(double val)
        {
            // Moments, used for the rx, ry and rz nodal loads.
            return unit.ConvertFromBaseToString(Convert.ToSingle(val), DimensionalFigureEnum.Moment, false, 7, "F").Replace(',', '.');
        }

        string ConvTension(float val)
        {
            // Stresses, used for the material records.
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.Tension, false, 7, "F").Replace(',', '.');
        }

        string ConvLen(float val)
        {
            // Lengths, used for coordinates and section dimensions.
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.Len, false, 7, "F").Replace(',', '.');
        }

        string ConvDensity(float val)
        {
            // Densities use 6 and the E format instead of 7 and F, so values are written in
            // exponent form.
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.ForcePerVolume, false, 6, "E").Replace(',', '.');
        }

        #endregion float converter

        #endregion MetodiPerConversioneSignificatoCodice

        /// <summary>
        /// All output values are converted from base units to the solver's unit set (N, mm, s,
        /// rad), the units OutputManager reads the results back in. The field initialiser runs
        /// before any writer method can use it.
        /// </summary>
        UnitSet unit = UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.N_mm_s_rad);

        /// <summary>
        /// Generates the loads of the given analysis and combination on the model collections
        /// </summary>
        internal void PrepareModelForAnalysis(Collections Collections, Analysis An, int Combination, string PathSessionDir)
        {
            // Generates the loads only for non-Modal analyses and leaves Modal ones unchanged
            // here. The two ModelLoadOperations events are subscribed for the duration of the
            // call, so load generation progress and log lines reach this class's subscribers.
            if (An.AnalysisTypeEnum != TypeAnalysisEnum.Modal)
            {
                ModelLoadOperations.LogAnalysisEvent += new ModelLoadOperations.LogAnalysisEventHandler(ModelLoadOperations_LogAnalysisEvent);
                ModelLoadOperations.ProgressAnalysisEvent += new ModelLoadOperations.ProgressAnalysisEventHandler(ModelLoadOperations_ProgressAnalysisEvent);

                // Generazione dei carichi
                ModelLoadOperations.GenerateLoadsForPushOverAnalysis(Collections, An, Combination, false);

                // Removing with new delegate instances works because delegate equality compares
                // target and method, so the handlers added above are the ones removed. Without
                // this, each call would add another pair of handlers and duplicate every message.
                ModelLoadOperations.LogAnalysisEvent -= new ModelLoadOperations.LogAnalysisEventHandler(ModelLoadOperations_LogAnalysisEvent);
                ModelLoadOperations.ProgressAnalysisEvent -= new ModelLoadOperations.ProgressAnalysisEventHandler(ModelLoadOperations_ProgressAnalysisEvent);
            }
        }

        /// <summary>
        /// Routes load generation progress through the rounding and de-duplication of
        /// ProgressAnalysisEvent_RaiseEvent.
        /// </summary>
        private void ModelLoadOperations_ProgressAnalysisEvent(double Val)
        {
            ProgressAnalysisEvent_RaiseEvent(Val);
        }

        /// <summary>
        /// Routes load generation log lines unchanged to LogAnalysisEvent subscribers.
        /// </summary>
        private void ModelLoadOperations_LogAnalysisEvent(string Val)
        {
            LogAnalysisEvent_RaiseEvent(Val);
        }

    }
}
