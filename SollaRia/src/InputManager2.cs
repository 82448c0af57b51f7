using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UtilityLibrary.Tipi;
using Objects;
using UtilityLibrary;
using UtilityLibrary.IO;
using UtilityLibrary.Units;
using EventLoggerAndDebug;
using Objects.Object;
using Objects.Template;
using ModelLibrary;
using DBModelManager;
using ModelManagement;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Objects.ElementStates;
using System.Collections;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.Load;
using Objects.Section;
using Objects.Analyses;
using Objects.Loads;
using Objects.Material;
using Objects.ComputationalElements;

#region SollaRia
namespace SollaRia
{
    /// <summary>
    /// Writes the solver input (.dat) files for every pending analysis and combination, either as
    /// one file or as one file per partition group.
    /// </summary>
    public class InputManager2
    {
        #region Events

        public delegate void SavingRequestEventHandler(bool AnalysesExecuted, int Model_GDL, int AnalysesExecutedCompleted, int AnalysesExecutedNotCompleted, int AnalysesNotExecuted);
        public event SavingRequestEventHandler SavingRequestEvent;        
        internal void SavingRequestEvent_RaiseEvent(bool AnalysesExecuted, int Model_GDL, int AnalysesExecutedCompleted, int AnalysesExecutedNotCompleted, int AnalysesNotExecuted)
        {
            if (SavingRequestEvent != null)
            {
                SavingRequestEvent(AnalysesExecuted, Model_GDL, AnalysesExecutedCompleted, AnalysesExecutedNotCompleted, AnalysesNotExecuted);
            }
        }
                
        public delegate void LogAnalysisEventHandler(string Val);
        public event LogAnalysisEventHandler LogAnalysisEvent;
        internal void LogAnalysisEvent_RaiseEvent(string Val)
        {
            if (LogAnalysisEvent != null)
            {
                LogAnalysisEvent(Val);
            }
        }
        
        public delegate void ProgressAnalysisEventHandler(double Val);
        public event ProgressAnalysisEventHandler ProgressAnalysisEvent;
        private double progressValPrevious;
        /// <summary>
        /// Rounds to whole units and raises only on a change, so a loop that reports every element
        /// fires at most once per percent.
        /// </summary>
        internal void ProgressAnalysisEvent_RaiseEvent(double Val)
        {
            Val = Math.Round(Val);
            if (Val != progressValPrevious)
            {
                if (ProgressAnalysisEvent != null) ProgressAnalysisEvent(Val);
            }
            // Stored even when nothing was raised, so the next call compares against the latest
            // rounded value.
            progressValPrevious  = Val;
        }
        #endregion

        /// <summary>
        /// Every Conv* helper converts from base units into this unit set, so all numbers in the
        /// file share one system of units.
        /// </summary>
        UnitSet unit = UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.N_mm_s_rad);

        /// <summary>
        /// Writes one input file per pending analysis and combination, marks each combination
        /// solved, then raises a single saving request covering the whole run.
        /// </summary>
        public void RunAnalyses(ref Model model, string PathSessionDir, string _UserFilePathAndName, int idModello)
        {
            SortedList<int, Analysis> AllAnalyses = model.Collections.Analyses;
            SortedList<int, Analysis> AllAnalysesToExecute = model.Collections.GetAnalysisForSolver();
            List<AnalysisState> allStates = model.Collections.GetAnalysisStateForSolver();
            SortedList<int, LoadFunction> LoadFunctions = model.Collections.LoadFunctions;
            Analysis an;
            bool AnalysesExecuted = false;
            int i = 0;
            int iprec = 0;

            // Each pass walks the pending list and removes every analysis it visits.
            while (AllAnalysesToExecute.Count > 0)
            {
                i = 0;
                // If a whole pass left the pending count unchanged, stop here rather than loop
                // again over the same set.
                if (iprec == AllAnalysesToExecute.Count) break;
                iprec = AllAnalysesToExecute.Count;
                while (i < AllAnalysesToExecute.Count)
                {
                    // The index moves forward before the analysis is removed below. Removal shifts
                    // the later keys down by one.
                    an = AllAnalysesToExecute[AllAnalysesToExecute.Keys[i++]];

                    foreach (AnalysisState comObj in CombinationsToExeute(allStates,an))
                    {
                        int Combination = comObj.Combination; 
                        DateTime start = DateTime.Now;
                        LogAnalysisEvent_RaiseEvent(" ");
                        LogAnalysisEvent_RaiseEvent("#######################################################");
                        LogAnalysisEvent_RaiseEvent("Start analysis: " + an.Name + " combination: " + Combination.ToString());
                        ProgressAnalysisEvent_RaiseEvent(0);
                        dbOutputManager.LogAnalysisEvent += new dbOutputManager.LogAnalysisEventHandler(dbOutputManager_LogAnalysisEvent);
                        dbOutputManager.ProgressAnalysisEvent += new dbOutputManager.ProgressAnalysisEventHandler(dbOutputManager_ProgressAnalysisEvent);
                        // The file is named after the analysis, with "_" and the combination from
                        // combination 2 on, so each combination keeps its own file.
                        string filename = Path.Combine(MVCManager.CreateResultsDirectory(_UserFilePathAndName), Helper.AnalysisFileName(an.Name, Combination) + ".dat");
                        // Partition mode splits the model into one file per group in the analysis
                        // group tree. Otherwise the whole model goes into one file.
                        if (an.UsePartitionModeling)
                        {
                            MakeFileDatPartition(model, AllAnalyses, LoadFunctions, an, Combination, PathSessionDir, filename);
                        }
                        else
                        {
                            MakeFileDat(model, AllAnalyses, LoadFunctions, an, Combination, PathSessionDir, filename);
                        }
                        // The state is set to solved as soon as the input file has been written.
                        // Nothing here waits for the solver.
                        an.States[Combination].Step = 0;
                        an.States[Combination].State = AnalysisStateEnum.ExecutedCompleted;
                        TimeSpan timetodoanalysis = DateTime.Now.Subtract(start);
                        LogAnalysisEvent_RaiseEvent("Analysis [" + an.Name + ", combination " + Combination.ToString() + "] executed in " + timetodoanalysis.Minutes.ToString() + " min " + timetodoanalysis.Seconds.ToString() + " sec");
                        AnalysesExecuted = true;
                    }
                    // IndexOfValue gives a position, which is turned into the key that Remove
                    // expects.
                    int indexKeyToRemove = AllAnalysesToExecute.IndexOfValue(an);
                    indexKeyToRemove = AllAnalysesToExecute.Keys[indexKeyToRemove];
                    AllAnalysesToExecute.Remove(indexKeyToRemove);
                }
            }
            // The three counters are always passed as zero from here.
            SavingRequestEvent_RaiseEvent(AnalysesExecuted, model.GDL, 0, 0, 0);
            return;
        }

        private void dbOutputManager_ProgressAnalysisEvent(double val)
        {
            ProgressAnalysisEvent_RaiseEvent(val);
        }

        private void dbOutputManager_LogAnalysisEvent(string val)
        {
            LogAnalysisEvent_RaiseEvent(val);
        }

        /// <summary>
        /// Returns only the states whose Key matches this analysis, one per combination to write.
        /// An empty list writes nothing for that analysis.
        /// </summary>
        private List<AnalysisState> CombinationsToExeute(List<AnalysisState> states, Analysis An)
        {
            return states.Cast<AnalysisState>().Where(x => x.Key == An.Key).ToList();
        }


        private void ConnectToVPN()
        {
            System.Diagnostics.Process.Start(@"rasdial.exe", "VPNConnectionName VPNUsername VPNPassword");
        }

        #region Create file.dat file

        /// <summary>
        /// Writes the whole model into one file. The order of the blocks matters: NameBradevia
        /// values set for materials are read by sections, and section names are read by groups, so
        /// they must be written in that order.
        /// </summary>
        public void MakeFileDat(Model model, SortedList<int, Analysis> AllAnalyses, SortedList<int, LoadFunction> LoadFunctions, Analysis An, int Combination, string PathSessionDir, string filename)
        {
            LogAnalysisEvent_RaiseEvent("Writing file: " + Path.GetFileName(filename));
            double? start_time = null;
            string fileAccX = "";
            string fileAccY = "";
            string fileAccZ = "";
            int lenX = 0;
            bool Ax = false;
            bool Ay = false;
            bool Az = false;

            using (StreamWriter sr = new StreamWriter(filename, false))
            {
                #region ANALYSIS DEFINTION

                sr.WriteLine("# ==================================");
                sr.WriteLine("# Analysis definition");
                sr.WriteLine("# ==================================");
                sr.WriteLine("#");
                switch (An.AnalysisTypeEnum)
                {
                    case TypeAnalysisEnum.StaticLinear:
                    case TypeAnalysisEnum.StaticNonLinear:
                        sr.WriteLine("analysis 3d.full statics");
                        break;
                    case TypeAnalysisEnum.DynamicLinear:
                    case TypeAnalysisEnum.DynamicNonLinear:
                        sr.WriteLine("analysis 3d.full dynamics");
                        // Must run before the restraints block, because restraint directions and
                        // the dynamic loads both depend on the Ax, Ay and Az flags set here.
                        WriteAccelerogrammi(model, An, filename, out Ax, out Ay, out Az, out fileAccX, out fileAccY, out fileAccZ, out lenX, out start_time);
                        break;
                    case TypeAnalysisEnum.Modal:
                        sr.WriteLine("analysis 3d.full eigenvalue");
                        break;
                    default:
                        break;
                }

                #endregion
                
                #region MATERIALS

                sr.WriteLine("#");
                sr.WriteLine("# ==================================");
                sr.WriteLine("# Materials");
                sr.WriteLine("# ==================================");
                sr.WriteLine("materials");
                sr.WriteLine("mat.name model properties");

                // Materials are numbered MAT1, MAT2... in template order. The same counter is
                // reset and reused for sections.
                int id = 0;
                int end2 = model.Collections.Templates.Count;
                for (int j = 0; j < end2; j++)
                {
                    TemplateBase t = model.Collections.Templates.ElementAt(j).Value;
                    if (PurposeTypeManager.SamePurposeTypeGroup(t.PurposeType, PurposeTypeEnum.MasonryMaterial))
                    {
                        #region Steel
                        if (t.PurposeType == PurposeTypeEnum.SteelMaterial)
                        {
                            SteelMaterial material = t as SteelMaterial;
                            id++;
                            // The name is stored on the template, so later sections and slab
                            // groups refer to the material by this name.
                            material.NameBradevia = "MAT" + id;
                            sr.WriteLine("#" + material.NameBradevia + " = " + material.Name);
                            // With elastic tension the yield stress is multiplied by 1000 so the
                            // steel stays elastic in the solver.
                            if (material.ElasticTraz)
                            {
                                sr.WriteLine(material.NameBradevia
                                                 + " stl1 " + ConvTension(material.E) + " "
                                                     + ConvTension(material.fydTraz * 1000) + " "
                                                     + ConvPure(material.MuTraction)); 
                            }
                            else
                            {
                                sr.WriteLine(material.NameBradevia + " stl1 " + ConvTension(material.E) + " "
                                                                             + ConvTension(material.fydTraz) + " "
                                                                             + ConvPure(material.MuTraction));
                            }
                        }
                        #endregion
                        #region Concrete
                        if (t.PurposeType == PurposeTypeEnum.ConcreteMaterial)
                        {
                            ConcreteMaterial material = t as ConcreteMaterial;
                            id++;
                            material.NameBradevia = "MAT" + id;
                            sr.WriteLine("#" + material.NameBradevia + " = " + material.Name);
                            switch (material.ConstitutiveLaw)
                            {
                                case ConstitutiveLawConcreteEnum.BradeviaCon1:
                                    sr.WriteLine(material.NameBradevia + " con1 " + ConvTension(material.Ec1) + " "
                                                                               + ConvTension(material.fc1) + " "
                                                                               + ConvTension(material.Ec2) + " "
                                                                               + ConvTension(material.fc2) + " "
                                                                               + ConvTension(material.Et1) + " "
                                                                               + ConvTension(material.ft) + " "
                                                                               + ConvTension(material.Et2) + " "
                                                                               + ConvPure(material.Alpha)); 
                                    break;
                                case ConstitutiveLawConcreteEnum.BradeviaCon11:
                                    // Only E and the first value on each line go through a unit
                                    // conversion. The r2 and T1 to T3 terms are written as stored.
                                    // The trailing & continues the record on the next line.
                                    sr.WriteLine(material.NameBradevia + " con11 " + ConvTension(material.E) + " " + material.E_r2 + " " + material.E_T1 + " " + material.E_T2 + " " + material.E_T3 + " &");
                                    sr.WriteLine(ConvPure(material.Poisson) + " " + material.Poisson_r2 + " " + material.Poisson_T1 + " " + material.Poisson_T2 + " " + material.Poisson_T3 + " &");
                                    sr.WriteLine(ConvTension(material.ft) + " " + material.ft_r2 + " " + material.ft_T1 + " " + material.ft_T2 + " " + material.ft_T3 + " &");
                                    sr.WriteLine(ConvTension(material.a) + " " + material.a_r2 + " " + material.a_T1 + " " + material.a_T2 + " " + material.a_T3 + " &");
                                    sr.WriteLine(ConvTension(material.EpsTh) + " " + material.EpsTh_r2 + " " + material.EpsTh_T1 + " " + material.EpsTh_T2 + " " + material.EpsTh_T3 + " &");
                                    sr.WriteLine(ConvTension(material.fc) + " " + material.fc_r2 + " " + material.fc_T1 + " " + material.fc_T2 + " " + material.fc_T3 + " &");
                                    sr.WriteLine(ConvPure(material.Sc) + " " + ConvPure(material.Rc) + " " + ConvPure(material.Mc) + " " + ConvPure(material.Bc) + " " + ConvPure(material.Bs) + " " + ConvPure(material.PhiS) + " " + ConvPure(material.GammaS));
                                    break;
                                default:
                                    break;
                            }
                        }
                        #endregion
                        #region Elastic
                        if (t.PurposeType == PurposeTypeEnum.ElasticMaterial)
                        {
                            ElasticIsotropicMaterial material = t as ElasticIsotropicMaterial;
                            id++;
                            material.NameBradevia = "MAT" + id;
                            sr.WriteLine("#" + material.NameBradevia + " = " + material.Name);
                            sr.WriteLine(material.NameBradevia + " beth " + ConvTension(material.E) + " " + ConvPure(material.Poisson));
                        }
                        #endregion
                    }
                }
                #endregion

                #region SEZIONI

                sr.WriteLine("# ==================================");
                sr.WriteLine("# Sections");
                sr.WriteLine("# ==================================");
                sr.WriteLine("#");
                sr.WriteLine("sections");
                sr.WriteLine("sec.name type mat.name dimensions");
                // Section numbering restarts at 1, so SEC names are independent of the MAT names.
                id = 0;
                end2 = model.Collections.Templates.Count;

                for (int j = 0; j < end2; j++)
                {
                    TemplateBase t = model.Collections.Templates.ElementAt(j).Value;
                    switch (t.PurposeType)
                    {

                        #region Rectangular
                        case PurposeTypeEnum.RectangularSection:
                            {
                                // Sections that no frame uses are skipped and take no number, so
                                // the SEC numbers stay contiguous.
                                if (!ModelManagement.ComputationalElementsOperations.FrameOperations.CatchIfTemplateIsUsed(t, model.Collections)) continue;
                                RectangularSectionTemplate sec = t as RectangularSectionTemplate;
                                id++;
                                sec.NameBradevia = "SEC" + id;
                                sr.WriteLine("#" + sec.NameBradevia + " = " + sec.Name);
                                if (sec.IsReinforced)
                                {
                                    // The material names looked up here exist only because the
                                    // materials block above has already run.
                                    sr.WriteLine(sec.NameBradevia + " rcts " + model.Collections.Templates[sec.ReinforcementMaterialKey].NameBradevia + " "
                                    + model.Collections.Templates[sec.UnconfinedMaterialKey].NameBradevia + " "
                                    + model.Collections.Templates[sec.ConfinedMaterialKey].NameBradevia + " "
                                    + ConvLen(sec.Df) + " "
                                    + ConvLen(sec.Dw) + " "
                                    + ConvLen((float)sec.df) + " "
                                    + ConvLen((float)sec.dw) + " "
                                    + ConvLen((float)sec.Bf) + " "
                                    + ConvLen((float)sec.Bw) + " "
                                    + ConvLen((float)sec.bf) + " "
                                    + ConvLen((float)sec.bw) + " "
                                    + sec.ReinforcementInfo(unit));
                                }
                                else
                                {
                                    sr.WriteLine(sec.NameBradevia + " rss " + model.Collections.Templates[sec.MaterialKey].NameBradevia + " " + ConvLen(sec.B) + " " + ConvLen(sec.H));
                                }
                            }
                            break;
                        #endregion

                        #region Slab
                        case PurposeTypeEnum.SlabCompositeSection:
                            {
                                // Composite slab sections are numbered only when some slab uses
                                // them.
                                if (!Slab.CatchIfTemplateIsUsed(t, model.Collections)) continue;
                                SlabCompositeSectionTemplate composite = t as SlabCompositeSectionTemplate;
                                id++;
                                composite.NameBradevia = "SEC" + id;
                                sr.WriteLine("#" + composite.NameBradevia + " = " + composite.Name);
                                sr.WriteLine(composite.NameBradevia + " cslb "
                                                + model.Collections.Templates[composite.DeckParallelMaterialKey].NameBradevia + " "
                                                + model.Collections.Templates[composite.DeckOrthoMaterialKey].NameBradevia + " "
                                                + model.Collections.Templates[composite.ReinforcementMaterialKey].NameBradevia + " "
                                                + model.Collections.Templates[composite.MaterialKey].NameBradevia + " "
                                                + ConvLen(composite.T) + " "
                                                + ConvLen(composite.H) + " "
                                                + ConvLen(composite.R / 10) + " "
                                                + ConvLen(composite.Td) + " "
                                                + ConvLen(composite.Tx1()) + " "
                                                + ConvLen(composite.Dx1) + " "
                                                + ConvLen(composite.Ty1()) + " "
                                                + ConvLen(composite.Dy1) + " "
                                                + ConvLen(composite.Tx2()) + " "
                                                + ConvLen(composite.Dx2) + " "
                                                + ConvLen(composite.Ty2()) + " "
                                                + ConvLen(composite.Dy2)
                                                );
                                break;
                            }
                        #endregion
                    }
                }

                #endregion

                #region Retrieve all analyz to restart

                // Builds the restart chain. Index 0 is this analysis, and each later entry is the
                // analysis it restarts from, back to the first one, whose InitialAnalysisKey is 0
                // or less.
                int initialKeyAnalysis = An.InitialAnalysisKey;
                var reStartSequence = new List<Objects.ElementStates.AnalysisReference>();
                reStartSequence.Add(new Objects.ElementStates.AnalysisReference(An.Key, Combination));

                while (initialKeyAnalysis > 0)
                {
                    Analysis precAn = AllAnalyses[initialKeyAnalysis];
                    // When the earlier analysis has no state for this combination, its first
                    // combination is used instead.
                    int combiantionKeyOfprecAn = precAn.States.ContainsKey(Combination) ? Combination : precAn.States.Keys.First();
                    reStartSequence.Add(new Objects.ElementStates.AnalysisReference(initialKeyAnalysis, combiantionKeyOfprecAn));
                    initialKeyAnalysis = precAn.InitialAnalysisKey;
                }

                // More than two entries means a restart from a restart. This is logged as a
                // warning, but the file is still written.
                if (reStartSequence.Count > 2)
                {
                    Logger.Log("Unable to run analysis " + An.Name + " (" + Combination.ToString() + ") because restart from more than one analysis. ", DebugLevel.Warning);
                    Logger.Log("Restart sequence of the analysis: "+ An.Name + " (" + Combination.ToString() + ")", DebugLevel.Default);
                    int count = 1;
                    // The chain is logged from the oldest analysis to the current one.
                    for (int i = reStartSequence.Count - 1; i >= 0; i--)
                    {
                        int analysisKey = reStartSequence[i].AnalysisKey;
                        int combinationKey  = reStartSequence[i].CombinationKey;
                        Analysis analysis = AllAnalyses[analysisKey];
                        Logger.Log(count.ToString() + ") Analyses: " + analysis.Name + " (" + combinationKey.ToString() + ")", DebugLevel.Default);
                        count++;
                    }
                }
 
                // For dynamic and modal runs, loads are generated from entry 0, which is this
                // analysis itself, before the mass groups read the frame loads.
                switch (An.AnalysisTypeEnum)
                {
                    case TypeAnalysisEnum.DynamicLinear:
                    case TypeAnalysisEnum.DynamicNonLinear:
                    case TypeAnalysisEnum.Modal:
                        if(reStartSequence.Count >0)
                        {
                            int analysisKey = reStartSequence[0].AnalysisKey;
                            int combinationKey = reStartSequence[0].CombinationKey;
                            Analysis analysis = AllAnalyses[analysisKey];
                            ModelLoadOperations.GenerateLoadsForPushOverAnalysis(model.Collections, analysis, combinationKey, false);
                        }
                        break;
                    default:
                        break;
                }

                #endregion

                #region GRUPPI

                // Holds the property strings of the groups already written. A position in this
                // list becomes the group number, so it is cleared before each new element table.
                List<string> GroupNames = new List<string>();
                string NomeGruppo = "";
                string headerTable = null;
                sr.WriteLine("# ==================================");
                sr.WriteLine("# Groups");
                sr.WriteLine("# ==================================");
                sr.WriteLine("#");
                sr.WriteLine("groups");
                // frames

                end2 = model.Collections.Frames.Count;
                for (int j = 0; j < end2; j++)
                {
                    Frame f0 = model.Collections.Frames.Collection.ElementAt(j).Value.GetAs<Frame>();
                    Frame f = f0;
                    FrameSectionTemplateBase sec = model.Collections.Templates[f0.SectionTemplateKey] as FrameSectionTemplateBase;
                    string NameSection = sec.NameBradevia;
                    switch (f0.TypeBradevia)
                    {
                        
                        case typeBeamBradeviaEnum.cbp3:
                            headerTable = "grp.name sec.name monitoring.point";
                            // Frames whose type, section and property string match share one
                            // group. A new combination adds a new GrB entry.
                            NomeGruppo = NameSection + " " + sec.GetMonitoringPoints().ToString();
                            SetGroupNameBeam(ref GroupNames, ref f, headerTable, NomeGruppo, sr);
                            break;
                        case typeBeamBradeviaEnum.qel3:
                            headerTable = "grp.name sec.name";
                            NomeGruppo = NameSection;
                            SetGroupNameBeam(ref GroupNames, ref f, headerTable, NomeGruppo, sr);
                            break;
                        case typeBeamBradeviaEnum.qph3:
                            headerTable = "grp.name sec.name subdivision";
                            NomeGruppo = NameSection + " " + f0.AutoSubdivisionBradevia.ToString();
                            SetGroupNameBeam(ref GroupNames, ref f, headerTable, NomeGruppo, sr);
                            break;
                        default:
                            break;
                    }
                }
                // Linear mass elements are written only for nonlinear dynamic and modal runs.
                // GroupNames is cleared so the GrLM numbering starts at 1.
                if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear || An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                {
                    headerTable = "grp.name   mass";
                    GroupNames.Clear();
                    end2 = model.Collections.Frames.Count;
                    for (int j = 0; j < end2; j++)
                    {
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                        Frame f0 = model.Collections.Frames.Collection.ElementAt(j).Value.GetAs<Frame>();
                        Frame f = f0;
                        FrameSectionTemplateBase sec = model.Collections.Templates[f0.SectionTemplateKey] as FrameSectionTemplateBase;
                        double A = sec.GetA();
                        MaterialBase mat = model.Collections.Templates[sec.GetMaterialKey()] as MaterialBase;
                        double massLength = 0;
                        Vector3 QxQyQz = new Vector3((float)f0.Qx1, (float)f0.Qy1, (float)f0.Qz1);
                        // When the frame carries a distributed load, mass per length comes from
                        // its magnitude. Otherwise it comes from the unit weight times the area.
                        if (QxQyQz.Length() > 0)
                        {
                            // Example: a load of magnitude 9.816 gives 9.816 / 981.6 × 10 = 0.1.
                            massLength = QxQyQz.Length() / 981.6F * 10d;
                        }                            
                        else
                        {
                            // Example: gamma 25 and A 0.1 give 10 × 25 × 0.1 / 981.6 ≈ 0.02547.
                            massLength = (10 * mat.GetGamma() * A / 981.6);
                        }                  
                        // E6 formatting keeps six decimals. Replacing the comma gives a decimal
                        // point even on a comma-decimal culture, and equal masses give equal
                        // strings, so they share a group.
                        NomeGruppo = massLength.ToString("E6").Replace(',', '.');
                        SetGroupNameLinearMass(ref GroupNames, ref f, headerTable, NomeGruppo, sr);
                    }
                }
                // Link
                headerTable = "grp.name       stiffness.parameters";
                GroupNames.Clear();
                end2 = model.Collections.Links.Count;
                for (int j = 0; j < end2; j++)
                {
                    Link f = model.Collections.Links.Collection.ElementAt(j).Value.GetAs<Link>();
                    NomeGruppo = f.GetProperties();
                    SetGroupNameLink(ref GroupNames, ref f, headerTable, NomeGruppo, sr);

                }

                // Slab
                headerTable = "grp.name    sec.name    type    gauss.points    density    options";
                GroupNames.Clear();
                end2 = model.Collections.Slabs.Count;
                for (int j = 0; j < end2; j++)
                {
                    Slab slab0 = model.Collections.Slabs.Collection.ElementAt(j).Value.GetAs<Slab>();
                    SlabCompositeSectionTemplate slabtemplate = model.Collections.Templates[slab0.SectionKey] as SlabCompositeSectionTemplate;
                    MaterialBase mat = model.Collections.Templates[slabtemplate.MaterialKey] as MaterialBase;
                    ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                    // Peso specifico
                    float gamma = 0;
                    Vector3 QxQyQz = new Vector3((float)slab0.Qx, (float)slab0.Qy, (float)slab0.Qz);
                    // A surface load is turned into a density by dividing by the total slab
                    // thickness H + T and by 981.6.
                    if (QxQyQz.Length() > 0)
                    {
                        QxQyQz = slab0.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(QxQyQz);
                        // Example: a load of 24.54 with H + T = 0.25 gives 24.54 / (0.25 × 981.6)
                        // = 0.1.
                        gamma = QxQyQz.Length() / ((slabtemplate.H + slabtemplate.T) * 981.6f);
                    }
                    else
                    {
                        gamma = Convert.ToSingle(mat.GetGamma() / 981.6);
                    }
                    Slab f = slab0;
                    NomeGruppo = slabtemplate.NameBradevia + " " +
                                 slab0.GetCrossSection() + " " +
                                 ConvPure(slab0.GaussX) + " " +
                                 ConvPure(slab0.GaussY) + " " +
                                 ConvPure(slab0.GaussZ) + " " +
                                 ConvDensity(gamma) + " " +
                                 slab0.BradeviaType.ToString();
                    SetGroupNameSlabs(ref GroupNames, ref f, headerTable, NomeGruppo, sr);
                }

                #endregion

                #region NODI STRUTTURALI

                sr.WriteLine("# ==================================");
                sr.WriteLine("# Structural nodes");
                sr.WriteLine("# ==================================");
                sr.WriteLine("#");
                sr.WriteLine("structural");
                sr.WriteLine("nod.n x y z");
                end2 = model.Collections.NodeC.Collection.Count;
                for (int j = 0; j < end2; j++)
                {
                    // Only nodes that have a NodeC entry are written as structural nodes.
                    NodeC nc = model.Collections.NodeC.Collection.ElementAt(j).Value.GetAs<NodeC>();
                    Node n = model.Collections.Nodes.Get(nc.NodeKey).GetAs<Node>();
                    sr.WriteLine(n.Key + " " + ConvLen(n.X) + " " + ConvLen(n.Y) + " " + ConvLen(n.Z));
                    sr.Flush();
                    ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                }

                #endregion

                #region NODI NON STRUTTURALI

                sr.WriteLine("# ==================================");
                sr.WriteLine("# Non structural nodes");
                sr.WriteLine("# ==================================");
                sr.WriteLine("#");
                sr.WriteLine("non.structural  ");
                sr.WriteLine("nod.name x y z");

                end2 = model.Collections.Frames.Count;
                for (int j = 0; j < end2; j++)
                {
                    Frame f = model.Collections.Frames.Collection.ElementAt(j).Value.GetAs<Frame>();
                    // The non-structural node sits at the first end node shifted by the element's
                    // local E2 axis vector. The solver uses it to orient the element.
                    Vector3 node = model.Collections.Nodes.Get(f.NodeKey1).GetAs<Node>().Point + f.ReferenceSystemE2;
                    sr.WriteLine(f.NodeNonStructuralNameBradevia() + " " + ConvLen(node.X) + " " + ConvLen(node.Y) + " " + ConvLen(node.Z));
                    sr.Flush();
                    ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                }
                end2 = model.Collections.Links.Count;
                for (int j = 0; j < end2; j++)
                {
                    Link lnk = model.Collections.Links.Collection.ElementAt(j).Value.GetAs<Link>();
                    Vector3 node = model.Collections.Nodes.Get(lnk.NodeKey1).GetAs<Node>().Point + lnk.ReferenceSystemE2;
                    sr.WriteLine(lnk.NodeNonStructuralNameBradevia() + " " + ConvLen(node.X) + " " + ConvLen(node.Y) + " " + ConvLen(node.Z));
                    sr.Flush();
                    ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                }
                #endregion

                #region element connectivity
                sr.WriteLine("# ==================================");
                sr.WriteLine("# ELEMENT.CONNECTIVITY");
                sr.WriteLine("# ==================================");
                sr.WriteLine("#");
                sr.WriteLine("element.connectivity");
                sr.WriteLine("elm.name grp.name nod.name");
                sr.WriteLine("#");

                if (model.Collections.Frames.Collection.Count > 0)
                {
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# FRAME ELEMENT.CONNECTIVITY");
                    sr.WriteLine("# ==================================");
                    end2 = model.Collections.Frames.Count;
                    for (int j = 0; j < end2; j++)
                    {
                        Frame f = model.Collections.Frames.Collection.ElementAt(j).Value.GetAs<Frame>();
                        Node n1 = model.Collections.Nodes.Get(f.NodeKey1).GetAs<Node>();
                        Node n2 = model.Collections.Nodes.Get(f.NodeKey2).GetAs<Node>();
                        // The frame's group name must already have been set by the groups block
                        // above. The element name is F plus the frame key.
                        sr.WriteLine("F" + f.Key.ToString() + " " + f.GroupNameBradevia + " " + n1.Key + " " + n2.Key + " " + f.NodeNonStructuralNameBradevia());
                        sr.Flush();
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                    }

                    if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear || An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                    {
                        sr.WriteLine("# ==================================");
                        sr.WriteLine("# LINEAR MASS ELEMENT.CONNECTIVITY");
                        sr.WriteLine("# ==================================");
                        end2 = model.Collections.Frames.Count; 
                        for (int j = 0; j < end2; j++)
                        {
                            Frame f = model.Collections.Frames.Collection.ElementAt(j).Value.GetAs<Frame>();
                            // Mass elements reuse the frame's end node keys and the GrLM name set
                            // while the mass groups were written.
                            sr.WriteLine("M" + f.Key.ToString() + " " + f.GroupNameLinearMassBradevia + " " + f.NodeKey1.ToString() + " " + f.NodeKey2.ToString());
                            sr.Flush();
                            ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                        }

                    }
                }

                if (model.Collections.Links.Collection.Count > 0)
                {
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# LINK ELEMENT.CONNECTIVITY");
                    sr.WriteLine("# ==================================");
                    end2 = model.Collections.Links.Count;
                    for (int j = 0; j < end2; j++)
                    {
                        Link lnk = model.Collections.Links.Collection.ElementAt(j).Value.GetAs<Link>();
                        sr.WriteLine("Lk" + lnk.Key.ToString() + " " + lnk.GroupNameBradevia + " " + lnk.NodeKey1.ToString() + " " + lnk.NodeKey2.ToString() + " " + lnk.NodeNonStructuralNameBradevia());
                        sr.Flush();
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                    }
                }

                if (model.Collections.Slabs.Collection.Count > 0)
                {
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# SLAB ELEMENT.CONNECTIVITY");
                    sr.WriteLine("# ==================================");
                    end2 = model.Collections.Slabs.Count;
                    for (int j = 0; j < end2; j++)
                    {
                        Slab slab = model.Collections.Slabs.Collection.ElementAt(j).Value.GetAs<Slab>();
                        // A slab is always written with exactly four node keys.
                        sr.WriteLine("SL" + slab.Key.ToString() + " " + slab.GroupNameBradevia + " " + slab.NodeKeys[0].ToString() + " " + slab.NodeKeys[1].ToString() + " " + slab.NodeKeys[2].ToString() + " " + slab.NodeKeys[3].ToString());
                        sr.Flush();
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                    }
                }

                if (model.Collections.Restraints.Collection.Count > 0)
                {
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# RESTRAINTS ELEMENT.CONNECTIVITY");
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("restraints");
                    sr.WriteLine("nod.name direction");
                    end2 = model.Collections.Restraints.Count;
                    for (int j = 0; j < end2; j++)
                    {
                        Restraint r = model.Collections.Restraints.Collection.ElementAt(j).Value.GetAs<Restraint>();
                        // Only fixed restraints are written, and their directions depend on which
                        // accelerogram files have data.
                        if (r.Type == TypeRestraintEnum.Fixed)
                        {
                            sr.WriteLine(r.NodeKey1 + " " + r.restrainBradevia(Ax, Ay, Az));
                            sr.Flush();
                        }
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                    }
                }

                if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear)
                {
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# INTEGRATION SCHEME");
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("#");
                    sr.WriteLine("integration.scheme");

                    switch (An.BradeviaIntegrationScheme)
                    {
                        case BradeviaIntegrationSchemeEnum.Newmark:
                            sr.WriteLine("scheme = newmark");
                            sr.WriteLine("beta = " + ConvPure(An.DynamicBeta));
                            sr.WriteLine("gamma = " + ConvPure(An.DynamicGamma));
                            break;
                        case BradeviaIntegrationSchemeEnum.HHT:
                            sr.WriteLine("scheme = hilber.hughes.taylor");
                            sr.WriteLine("alpha = " + ConvPure(An.DynamicAlfa));
                            break;
                    }

                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# LINEAR CURVES");
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("linear.curves");
                    // start_time is set in WriteAccelerogrammi from the first positive time in the
                    // x record. This block is reached only for nonlinear dynamic runs, for which
                    // that file is written.
                    sr.WriteLine("start.time = " + start_time.Value.ToString().Replace(",", "."));
                    if (Ax)
                    {
                        sr.WriteLine("#");
                        sr.WriteLine("crv.name = ex");
                        sr.WriteLine("file = " + Path.GetFileName(fileAccX));
                        sr.WriteLine("first.line = 1");
                        // lenX is used for all three curves. The three files loop over the same
                        // items, so they have the same number of rows.
                        sr.WriteLine("last.line = " + Convert.ToString(lenX));
                        // This format must match the fixed-width layout written by
                        // WriteAccelerogrammi.
                        sr.WriteLine("format = (1x,2(e15.7,1x))");
                    }
                    if (Ay)
                    {
                        sr.WriteLine("#");
                        sr.WriteLine("crv.name = ey");
                        sr.WriteLine("file = " + Path.GetFileName(fileAccY));
                        sr.WriteLine("first.line = 1");
                        sr.WriteLine("last.line = " + Convert.ToString(lenX));
                        sr.WriteLine("format = (1x,2(e15.7,1x))");
                    }
                    if (Az)
                    {
                        sr.WriteLine("#");
                        sr.WriteLine("crv.name = ez");
                        sr.WriteLine("file = " + Path.GetFileName(fileAccZ));
                        sr.WriteLine("first.line = 1");
                        sr.WriteLine("last.line = " + Convert.ToString(lenX));
                        sr.WriteLine("format = (1x,2(e15.7,1x))");
                    }
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# EQUILIBRIUM STAGES");
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# End of stage has to be within the end of the curve, check for it.");
                    sr.WriteLine("equilibrium.stages");
                    sr.WriteLine("end.of.stage    steps");
                    foreach (StageItem stageItem in An.StageItems.Values)
                    {
                        sr.WriteLine(ConvPure(stageItem.EndOfStages) + " " + ConvPure(stageItem.Steps));
                    }
                    sr.WriteLine("#");
                }

                if (An.AnalysisTypeEnum != TypeAnalysisEnum.Modal)
                {
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# applied.loading");
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("applied.loading");

                    bool AddApplyLoadingLine = true;
                    string typeload = "";
                    int stepcounter = 1;
                    int countanalisi = reStartSequence.Count;
                    // Loads are written from the oldest analysis in the chain to the current one.
                    // Each pass first regenerates the element loads for that analysis.
                    for (int k = countanalisi - 1; k >= 0; k--)
                    {
                        int analysisKey = reStartSequence[k].AnalysisKey;
                        int combinationKey = reStartSequence[k].CombinationKey;
                        Analysis an2 = AllAnalyses[analysisKey];

                        PrepareModelForAnalysis(model.Collections, an2, combinationKey, PathSessionDir);

                        // These flags are always 1, so frame, slab and node loads are always
                        // scanned.
                        int frameLoaded = 1;
                        int slabLoaded = 1;
                        int nodeLoaded = 1;

                        if(An.AnalysisTypeEnum == TypeAnalysisEnum.StaticNonLinear)
                        {
                            if (frameLoaded + slabLoaded + nodeLoaded > 0)
                            {
                                // In a restart chain, the first (oldest) block is written as
                                // initial loads and the later blocks as proportional loads.
                                if (stepcounter == 1 && countanalisi > 1)
                                {
                                    typeload = "initial.loads";
                                }
                                else
                                {
                                    if (typeload == "initial.loads") AddApplyLoadingLine = true;
                                    typeload = "proportional.loads";
                                }
                            }
                        }
                        else if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear)
                        {
                            if (frameLoaded + slabLoaded + nodeLoaded > 0)
                            {
                                typeload = "initial.loads";
                            }
                        }

                        if (frameLoaded > 0)
                        {
                            end2 = model.Collections.Frames.Count;
                            Vector3 QxQyQz;
                            for (int j = 0; j < end2; j++)
                            {
                                ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                                Frame f = model.Collections.Frames.Collection.ElementAt(j).Value.GetAs<Frame>();
                                QxQyQz = new Vector3((float)f.Qx1, (float)f.Qy1, (float)f.Qz1);
                                if (QxQyQz.Length() > 0)
                                {
                                    // The loading keyword and header are written before the
                                    // first loaded element, and again when the load type
                                    // changes to proportional.
                                    if (AddApplyLoadingLine)
                                    {
                                        AddApplyLoadingLine = false;
                                        sr.WriteLine(typeload);
                                        sr.WriteLine("elm.name type value");
                                    }
                                    // Loads are stored in the element's local axes and written in
                                    // global axes.
                                    QxQyQz = f.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(QxQyQz);
                                    sr.WriteLine("F" + f.Key.ToString() + " udl1 " + ConvForcePerLen(QxQyQz.X) + " " + ConvForcePerLen(QxQyQz.Y) + " " + ConvForcePerLen(QxQyQz.Z));
                                    sr.Flush();
                                }
                            }
                        }

                        if (slabLoaded > 0)
                        {
                            end2 = model.Collections.Slabs.Count;
                            Vector3 QxQyQz;
                            for (int j = 0; j < end2; j++)
                            {
                                ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                                Slab slab = model.Collections.Slabs.Collection.ElementAt(j).Value.GetAs<Slab>();
                                QxQyQz = new Vector3((float)slab.Qx, (float)slab.Qy, (float)slab.Qz);

                                if (QxQyQz.Length() > 0)
                                {
                                    if (AddApplyLoadingLine)
                                    {
                                        AddApplyLoadingLine = false;
                                        sr.WriteLine(typeload);
                                        sr.WriteLine("elm.name type value");
                                    }
                                    QxQyQz = slab.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(QxQyQz);
                                    sr.WriteLine("SL" + slab.Key.ToString() + " udl1 " + ConvForcePerSurface(QxQyQz.X) + " " + ConvForcePerSurface(QxQyQz.Y) + " " + ConvForcePerSurface(QxQyQz.Z));
                                }
                            }
                        }

                        if (nodeLoaded > 0)
                        {
                            bool AddApplyLoadingLine2 = true;
                            end2 = model.Collections.NodeC.Collection.Count;
                            for (int j = 0; j < end2; j++)
                            {
                                ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                                NodeC nc = model.Collections.NodeC.Collection.ElementAt(j).Value.GetAs<NodeC>();
                                // Max or Min being non-zero means at least one of the six
                                // components is non-zero.
                                if (nc.P.Max() != 0 || nc.P.Min() != 0)
                                {
                                    if (AddApplyLoadingLine)
                                    {
                                        AddApplyLoadingLine = false;
                                        AddApplyLoadingLine2 = false;
                                        sr.WriteLine(typeload);
                                        sr.WriteLine("nod.name direction type value");
                                    }
                                    if (AddApplyLoadingLine2)
                                    {
                                        AddApplyLoadingLine2 = false;
                                        sr.WriteLine(typeload);
                                        sr.WriteLine("nod.name direction type value");
                                    }
                                    // Components 0 to 2 are forces and 3 to 5 are moments. Only
                                    // non-zero components are written.
                                    if (nc.P[0] != 0) sr.WriteLine(nc.NodeKey + " x force " + ConvForce(nc.P[0]));
                                    if (nc.P[1] != 0) sr.WriteLine(nc.NodeKey + " y force " + ConvForce(nc.P[1]));
                                    if (nc.P[2] != 0) sr.WriteLine(nc.NodeKey + " z force " + ConvForce(nc.P[2]));
                                    if (nc.P[3] != 0) sr.WriteLine(nc.NodeKey + " rx force " + ConvMoment(nc.P[3]));
                                    if (nc.P[4] != 0) sr.WriteLine(nc.NodeKey + " ry force " + ConvMoment(nc.P[4]));
                                    if (nc.P[5] != 0) sr.WriteLine(nc.NodeKey + " rz force " + ConvMoment(nc.P[5]));
                                }
                            }
                        }
                        stepcounter++;
                    }

                    if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear && model.Collections.Restraints.Count > 0)
                    {
                        sr.WriteLine("dynamic.loads");
                        sr.WriteLine("nod.name   direction   type   crv.name   value");
                        end2 = model.Collections.Restraints.Count;
                        for (int j = 0; j < end2; j++)
                        {
                            ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                            Restraint r = model.Collections.Restraints.Collection.ElementAt(j).Value.GetAs<Restraint>();
                            if (r.Type == TypeRestraintEnum.Fixed)
                            {
                                // The scale factor always comes from the first dynamic load, even
                                // when several records were concatenated.
                                DynamicLoad DynamicLoad = An.DynamicLoads.Values.ElementAt(0);
                                if (Ax)
                                {
                                    sr.WriteLine(r.NodeKey1 + "   x   a  ex " + DynamicLoad.ScaleFactor);
                                }
                                if (Ay)
                                {
                                    sr.WriteLine(r.NodeKey1 + "   y   a  ey " + DynamicLoad.ScaleFactor);
                                }
                                if (Az)
                                {
                                    sr.WriteLine(r.NodeKey1 + "   z   a  ez " + DynamicLoad.ScaleFactor);
                                }
                                sr.Flush();
                            }
                        }
                    }

                    if (An.AnalysisTypeEnum == TypeAnalysisEnum.StaticNonLinear)
                    {
                        sr.WriteLine("#");
                        sr.WriteLine("phases");
                        bool PrintAtLeastAnPhaseLoad = true;
                        bool PrintAtLeastAnPhasePath = true;
                        // A new control header is written only when the phase kind changes.
                        // Consecutive phases of the same kind share one table.
                        foreach (BradeviaPhaseItem Phase in An.BradeviaPhases.Values)
                        {
                            switch (Phase.Phase)
                            {
                                case BradeviaPhaseTypeEnum.Force:
                                    if (PrintAtLeastAnPhaseLoad)
                                    {
                                        PrintAtLeastAnPhasePath = true;
                                        PrintAtLeastAnPhaseLoad = false;
                                        sr.WriteLine("load.control");
                                        sr.WriteLine("increment path steps");
                                    }
                                    sr.WriteLine(ConvPure(Phase.Increment) + " " + Phase.GetPath() + " "  + Phase.Steps);
                                    break;
                                case BradeviaPhaseTypeEnum.Displacement:
                                    if (PrintAtLeastAnPhasePath)
                                    {
                                        PrintAtLeastAnPhaseLoad = true;
                                        PrintAtLeastAnPhasePath = false;
                                        sr.WriteLine("displacement.control");
                                        sr.WriteLine("nod.name dire increment path steps");
                                    }
                                    // Displacement-control rows are written only when the model
                                    // point refers to a node. Any other model point is silently
                                    // skipped.
                                    ModelPoint mp = model.Collections.ModelPoints.Get(Phase.ModelPointKey) as ModelPoint;
                                    if (mp.ElementType == ElementTypeEnum.Node)
                                    {
                                        Node n = model.Collections.Nodes.Get(mp.ElementKey).GetAs<Node>();
                                        sr.WriteLine(n.Key.ToString() + " " + Phase.DirectionName + " " + ConvPure(Phase.Increment) + " " + Phase.GetPath() + " " + ConvPure(Phase.Steps));
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                }

                if (An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                {
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# EIGEN PROBLEM ");
                    sr.WriteLine("# ==================================");
                    // The eigen solve is written with fixed settings: 3 modes, w from 0 to 1e10,
                    // no shift and 100 steps.
                    sr.WriteLine(" lanczos");
                    sr.WriteLine("number = " + 3);
                    sr.WriteLine("w.min = 0");
                    sr.WriteLine("w.max = 1.e10");
                    sr.WriteLine("shift = 0");
                    sr.WriteLine("steps = 100");
                    sr.WriteLine(" ");
                    sr.WriteLine("end");
                }
                else
                {
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# Solution of the equations ");
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("#");
                    sr.WriteLine("solution.of.equations");
                    sr.WriteLine("solver = frontal");
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# iterative.strategy");
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("#");
                    sr.WriteLine("iterative.strategy");
                    sr.WriteLine("# number.of.iterations The maximum number of iterations performed for each increment. Default = 10");
                    sr.WriteLine("# initial.reformations The number of initial reformations of the tangent stiffness matrix ");
                    sr.WriteLine("#                      within an increment. Default = 10");
                    sr.WriteLine("# step.reduction The step reduction factor used when convergence is not achieved. Default = 5");
                    sr.WriteLine("# divergence.iteration The iteration after which divergence checks are performed. Default = 6");
                    sr.WriteLine("# scaled.iterations Number of iterations (> 2) after divergence over which the iterative ");
                    sr.WriteLine("#                   displacement corrections are gradually scaled from zero to their full value. Default = 1 (scaling off)");
                    sr.WriteLine("# tol.relax.level Step-reduction level (0 to 3) from and above which tolerance relaxation");
                    sr.WriteLine("#                 (between tolerance and maximum.tolerance) is allowed. Default = 0");
                    sr.WriteLine("# maximum.convergence The maximum convergance value allowed for any iteration Default = 1000");
                    sr.WriteLine("#");
                    sr.WriteLine("number.of.iterations = " + An.MaxIterations);
                    sr.WriteLine("initial.reformations = " + An.InitialReformations);
                    sr.WriteLine("step.reduction = " + An.StepReduction);
                    sr.WriteLine("divergence.iteration = " + An.DivergenceIteration);
                    sr.WriteLine("#scaled.iterations = " + An.ScaledIterations);
                    sr.WriteLine("#tol.relax.level = " + An.TotalRelaxLevel);
                    sr.WriteLine("maximum.convergence = " + An.MaximumConvergence);
                    sr.WriteLine("#");
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# convergence.criteria");
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("convergence.criteria  ");
                    sr.WriteLine("tolerance = " + ConvPure(An.ConvergenceTolerance));
                    switch (An.BradeviaConvergenceCriteria)
                    {
                        case ConvegenceCriteriaEnum.ForceMoment:
                            sr.WriteLine("force.ref = " + ConvPure(An.ConvergenceToleranceForce));
                            sr.WriteLine("moment.ref = " + ConvPure(An.ConvergenceToleranceMoment));
                            break;
                        case ConvegenceCriteriaEnum.DispRotation:
                            sr.WriteLine("displacement.ref = " + ConvPure(An.ConvergenceToleranceDisplacement));
                            sr.WriteLine("rotation.ref = " + ConvPure(An.ConvergenceToleranceRotation));
                            break;
                        case ConvegenceCriteriaEnum.Work:
                            sr.WriteLine("work.ref = " + ConvPure(An.WorkReference));
                            break;
                    }
                    sr.WriteLine("maximum.tolerance = " + ConvPure(An.MaximumTolerance));
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# output");
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("#");
                    sr.WriteLine("output");
                    switch (An.AnalysisTypeEnum)
                    {
                        case TypeAnalysisEnum.StaticLinear:
                        case TypeAnalysisEnum.StaticNonLinear:
                        case TypeAnalysisEnum.DynamicLinear:
                        case TypeAnalysisEnum.DynamicNonLinear:
                            // Write, not WriteLine, so the stress and local options land on the
                            // same line. The WriteLine(" ") below ends that line.
                            sr.Write("frequency " + An.OutputFrequency);
                            if (An.hasStress)
                            {
                                sr.Write(" stress");
                            }
                            if (An.LocalDisplacement)
                            {
                                sr.Write(" local");
                            }
                            break;
                        case TypeAnalysisEnum.Modal:
                            sr.WriteLine("eige " + ConvPure(An.NumberOfEigenModes));
                            break;
                        default:
                            break;
                    }
                    sr.WriteLine(" ");
                    sr.WriteLine("end");
                }
                #endregion
            }
        }

        #endregion

        #region Create file.dat file with partition modelling

        /// <summary>
        /// Writes one time-history file per direction, named after the analysis key and placed in
        /// the folder of the .dat file. Records are written only for nonlinear dynamic runs. In
        /// every other case all three flags come back false and start_time stays null.
        /// </summary>
        private void WriteAccelerogrammi(Model model, Analysis An, string filename, out bool Ax, out bool Ay, out bool Az, out string fileAccX, out string fileAccY, out string fileAccZ, out int lenX, out double? start_time)
        {
            start_time = null;
            string path = Path.GetDirectoryName(filename);
            fileAccX = path + "\\ex_record" + An.Key + ".txt";
            fileAccY = path + "\\ey_record" + An.Key + ".txt";
            fileAccZ = path + "\\ez_record" + An.Key + ".txt";
            lenX = 0;
            int lenY = 0;
            int lenZ = 0;
            if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear)
            {
                #region scrive file ex
                double start_time_temp = 0;
                using (StreamWriter sw = new StreamWriter(fileAccX, false))
                {
                    lenX = 0;
                    int kLen = An.DynamicLoads.Values.Count;
                    for (int k = 0; k < kLen; k++)
                    {
                        DynamicLoad DL = An.DynamicLoads.Values.ElementAt(k);
                        LoadDynamicFunction LF = model.Collections.Templates[DL.LoadFunctionKey] as LoadDynamicFunction;
                        int i_x = LF.GetDir(DirectionEnum.X);
                        int len1 = LF.Values.Count;
                        for (int j = 0; j < len1; j++)
                        {
                            LoadDynamicFunctionItem lf = LF.Values.ElementAt(j);
                            // Each dynamic load continues from the last time of the previous one,
                            // so several records form one curve. Example: a first record ending at
                            // 10 s followed by an item at 0.5 s gives 10.5 s. Times are rounded to
                            // 5 decimals.
                            double time = Math.Round((start_time_temp + lf.Time), 5);
                            // Set once, from the first positive time only, and stored negated.
                            if ((start_time == null) && (time > 0))
                            {
                                start_time = -time;
                            }
                            // A negative value takes one less leading space so the minus sign sits
                            // in that column, keeping the columns fixed-width as the solver's
                            // format expects.
                            if (time < 0)
                            {
                                sw.Write("  ");
                            }
                            else
                            {
                                sw.Write("   ");
                            }
                            sw.Write(lf.GetTimeString(time));
                            if (lf.GetValue(i_x) < 0)
                            {
                                sw.Write("  ");
                            }
                            else
                            {
                                sw.Write("   ");
                            }
                            sw.WriteLine(lf.GetValueString(i_x, DL.ScaleFactor));
                            lenX++;
                        }
                        // The next record is offset by the last time value of this one.
                        start_time_temp += LF.Values.Last().Time;
                    }
                }
                #endregion
                #region scrive file ey
                start_time_temp = 0;
                using (StreamWriter sw = new StreamWriter(fileAccY, false))
                {
                    lenY = 0;
                    int kLen = An.DynamicLoads.Values.Count;
                    for (int k = 0; k < kLen; k++)
                    {
                        DynamicLoad DL = An.DynamicLoads.Values.ElementAt(k);
                        LoadDynamicFunction LF = model.Collections.Templates[DL.LoadFunctionKey] as LoadDynamicFunction;
                        int i_y = LF.GetDir(DirectionEnum.Y);
                        int len1 = LF.Values.Count;
                        for (int j = 0; j < len1; j++)
                        {
                            LoadDynamicFunctionItem lf = LF.Values.ElementAt(j);
                            double time = Math.Round((start_time_temp + lf.Time), 5);
                            if (time < 0)
                            {
                                sw.Write("  ");
                            }
                            else
                            {
                                sw.Write("   ");
                            }
                            sw.Write(lf.GetTimeString(time));
                            if (lf.GetValue(i_y) < 0)
                            {
                                sw.Write("  ");
                            }
                            else
                            {
                                sw.Write("   ");
                            }
                            sw.WriteLine(lf.GetValueString(i_y, DL.ScaleFactor));
                            lenY++;
                        }
                        start_time_temp += LF.Values.Last().Time;
                    }
                }
                #endregion
                #region scrive file ez
                start_time_temp = 0;
                using (StreamWriter sw = new StreamWriter(fileAccZ, false))
                {
                    lenZ = 0;
                    int kLen = An.DynamicLoads.Values.Count;
                    for (int k = 0; k < kLen; k++)
                    {
                        DynamicLoad DL = An.DynamicLoads.Values.ElementAt(k);
                        LoadDynamicFunction LF = model.Collections.Templates[DL.LoadFunctionKey] as LoadDynamicFunction;
                        int i_z = LF.GetDir(DirectionEnum.Z);
                        int len1 = LF.Values.Count;
                        for (int j = 0; j < len1; j++)
                        {
                            LoadDynamicFunctionItem lf = LF.Values.ElementAt(j);
                            double time = Math.Round((start_time_temp + lf.Time), 5);
                            if (time < 0)
                            {
                                sw.Write("  ");
                            }
                            else
                            {
                                sw.Write("   ");
                            }
                            sw.Write(lf.GetTimeString(time));
                            if (lf.GetValue(i_z) < 0)
                            {
                                sw.Write("  ");
                            }
                            else
                            {
                                sw.Write("   ");
                            }
                            sw.WriteLine(lf.GetValueString(i_z, DL.ScaleFactor));
                            lenZ++;
                        }
                        start_time_temp += LF.Values.Last().Time;
                    }
                }
                #endregion
            }
            // A direction counts as loaded only if its file received at least one row.
            Ax = (lenX > 0);
            Ay = (lenY > 0);
            Az = (lenZ > 0);
        }

        /// <summary>
        /// Entry point for partition mode. It resolves the restart chain, writes the accelerograms
        /// once, assigns group keys to the elements, then writes the main group and all its
        /// descendants.
        /// </summary>
        public void MakeFileDatPartition(Model model, SortedList<int, Analysis> AllAnalyses, SortedList<int, LoadFunction> LoadFunctions, Analysis An, int Combination, string PathSessionDir, string filename)
        {
            int NumberOfPartitions = 0;
            int initialKeyAnalysis = An.InitialAnalysisKey;
            var reStartSequence = new List<Objects.ElementStates.AnalysisReference>();
            reStartSequence.Add(new Objects.ElementStates.AnalysisReference(An.Key, Combination));

            #region Retrieve all analyses to restart

            while (initialKeyAnalysis > 0)
            {
                Analysis precAn = AllAnalyses[initialKeyAnalysis];
                int combiantionKeyOfprecAn = precAn.States.ContainsKey(Combination) ? Combination : precAn.States.First().Key;
                reStartSequence.Add(new Objects.ElementStates.AnalysisReference(initialKeyAnalysis, combiantionKeyOfprecAn));
                initialKeyAnalysis = precAn.InitialAnalysisKey;
            }
            // reStartSequence contiene tutte le analisi da runnare

            if (reStartSequence.Count == 1)
            {
                int analysisKey = reStartSequence[0].AnalysisKey;
                int combinationKey = reStartSequence[0].CombinationKey;
                Analysis analysis = AllAnalyses[analysisKey];
                PrepareModelForAnalysis(model.Collections, analysis, combinationKey, PathSessionDir);
            }
            else if (reStartSequence.Count > 2)
            {
                Logger.Log("Unable to run analysis " + An.Name + " (" + Combination.ToString() + ") because restart from more than one analysis. ", DebugLevel.Warning);
                Logger.Log("Restart sequence of the analysis: " + An.Name + " (" + Combination.ToString() + ")", DebugLevel.Default);
                int count = 1;
                for (int i = reStartSequence.Count - 1; i >= 0; i--)
                {
                    int analysisKey = reStartSequence[i].AnalysisKey;
                    int combinationKey = reStartSequence[i].CombinationKey;
                    Analysis analysis = AllAnalyses[analysisKey];
                    Logger.Log(count.ToString() + ") Analyses: " + analysis.Name + " (" + combinationKey.ToString() + ")", DebugLevel.Default);
                    count++;
                }
            }

            #endregion

            #region ACCELEROGRAMMI
            string fileAccX, fileAccY, fileAccZ;
            int len;
            double? start_time;
            bool Ax;
            bool Ay;
            bool Az;

            WriteAccelerogrammi(model, An, filename, out Ax, out Ay, out Az, out fileAccX, out fileAccY, out fileAccZ, out len, out start_time);
            #endregion

            LogAnalysisEvent_RaiseEvent("Finding elements for each partition..");
            ProgressAnalysisEvent_RaiseEvent(-1);

            // Group keys are cleared before they are assigned from the main group, so CheckInGroup
            // reflects only this analysis's group tree.
            GroupObjectOperations.SetGroupKeyZero(model.Collections);
            GroupObjectOperations.SetGroupKeys(model.Collections, An.MainGroupKey);

             // The counter starts at 0, so the main group writes to the plain filename.
             MakeFileDatPartition(ref NumberOfPartitions, model, AllAnalyses, LoadFunctions, An, Combination, PathSessionDir, filename, fileAccX, fileAccY, fileAccZ, Ax, Ay, Az, len, start_time, An.MainGroupKey);
        
        }

        /// <summary>
        /// Writes the file for one group, then calls itself for each child group. Files are
        /// numbered depth-first, in preorder, through the shared id.
        /// </summary>
        public void MakeFileDatPartition(ref int id, Model model, SortedList<int, Analysis> AllAnalyses, SortedList<int, LoadFunction> LoadFunctions, Analysis An, int Combination, string PathSessionDir, string filename, string fileAccX, string fileAccY, string fileAccZ, bool Ax, bool Ay, bool Az, int len, double? start_time, int GroupKey)
        {
            GroupObjects masterGroup = model.Collections.Templates[GroupKey] as GroupObjects;
            // N caches the number of elements in the group. Zero skips every element table in this
            // file, and only boundary and partition data are written.
            masterGroup.N = masterGroup.ElementKeys.Count;

            string filenameTemp;
            if (id > 0)
            {
                // Example: id 3 for "An1.dat" gives "An1#003.dat" in the same folder.
                filenameTemp = Path.GetDirectoryName(filename) + "\\" + Path.GetFileNameWithoutExtension(filename) + "#" + id.ToString("000") + ".dat";
            }
            else
            {
                filenameTemp = filename;
            }

            LogAnalysisEvent_RaiseEvent("Writing file: " + Path.GetFileName(filenameTemp));
            ProgressAnalysisEvent_RaiseEvent(0);
            using (StreamWriter sr = new StreamWriter(filenameTemp, false))
            {
                #region ANALYSIS DEFINTION

                sr.WriteLine("# ==================================");
                sr.WriteLine("# Analysis definition");
                sr.WriteLine("# ==================================");
                sr.WriteLine("#");
                switch (An.AnalysisTypeEnum)
                {
                    case TypeAnalysisEnum.StaticLinear:
                    case TypeAnalysisEnum.StaticNonLinear:
                        sr.WriteLine("analysis 3d.full statics");
                        break;
                    case TypeAnalysisEnum.DynamicLinear:
                    case TypeAnalysisEnum.DynamicNonLinear:
                        sr.WriteLine("analysis 3d.full dynamics");
                        sr.WriteLine("default.parameters");
                        sr.WriteLine("mass.damping.parameter = " + ConvPure(An.BradeviaMassDampingParameter));
                        sr.WriteLine("stiffness.damping.parameter = " + ConvPure(An.BradeviaStiffDampingParameter));
                        break;
                    case TypeAnalysisEnum.Modal:
                        sr.WriteLine("analysis 3d.full eigenvalue");
                        break;
                    default:
                        break;
                }

                #endregion
                
                #region MATERIALS

                sr.WriteLine("#");
                sr.WriteLine("# ==================================");
                sr.WriteLine("# Materials");
                sr.WriteLine("# ==================================");
                sr.WriteLine("materials");
                sr.WriteLine("mat.name model properties");
                LogAnalysisEvent_RaiseEvent("Writing tables..");

                LogAnalysisEvent_RaiseEvent("Materials..");
                int idTemplate = 0;
                int end2 = model.Collections.Templates.Count;
                for (int j = 0; j < end2; j++)
                {
                    ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);

                    KeyValuePair<int, TemplateBase> keyValPair = model.Collections.Templates.ElementAt(j);
                    TemplateBase t = keyValPair.Value;
                    if (PurposeTypeManager.SamePurposeTypeGroup(t.PurposeType, PurposeTypeEnum.MasonryMaterial))
                    {
                        #region Steel
                        if (t.PurposeType == PurposeTypeEnum.SteelMaterial)
                        {
                            SteelMaterial material = t as SteelMaterial;
                            idTemplate++;
                            material.NameBradevia = "MAT" + idTemplate;
                            sr.WriteLine("#" + material.NameBradevia + " = " + material.Name);
                            if (material.ElasticTraz)
                            {
                                // Each partition file renumbers the materials in the same template
                                // order, so MAT names match across files.
                                sr.WriteLine(material.NameBradevia + " stl1 "
                                                 + ConvTension(material.E) + " "
                                                   + ConvTension(material.fydTraz * 1000) + " "
                                                   + ConvPure(material.MuTraction));  //  Moltiplico per 1000 per fare si che l'elastico si mantenga elastico
                            }
                            else
                            {
                                sr.WriteLine(material.NameBradevia + " stl1 " + ConvTension(material.E) + " " + ConvTension(material.fydTraz) + " " + ConvPure(material.MuTraction));
                            }
                        }
                       #endregion
                        #region Concrete
                        if (t.PurposeType == PurposeTypeEnum.ConcreteMaterial)
                        {
                            ConcreteMaterial material = t as ConcreteMaterial;
                            idTemplate++;
                            material.NameBradevia = "MAT" + idTemplate;
                            sr.WriteLine("#" + material.NameBradevia + " = " + material.Name);
                            switch (material.ConstitutiveLaw)
                            {
                                case ConstitutiveLawConcreteEnum.BradeviaCon1:
                                    sr.WriteLine(material.NameBradevia + " con1 " + ConvTension(material.Ec1) + " "
                                                                               + ConvTension(material.fc1) + " "
                                                                               + ConvTension(material.Ec2) + " "
                                                                               + ConvTension(material.fc2) + " "
                                                                               + ConvTension(material.Et1) + " "
                                                                               + ConvTension(material.ft) + " "
                                                                               + ConvTension(material.Et2) + " "
                                                                               + ConvPure(material.Alpha)); 
                                    break;
                                case ConstitutiveLawConcreteEnum.BradeviaCon11:
                                    sr.WriteLine(material.NameBradevia + " con11 " + ConvTension(material.E) + " " + material.E_r2 + " " + material.E_T1 + " " + material.E_T2 + " " + material.E_T3 + " &");
                                    sr.WriteLine(ConvPure(material.Poisson) + " " + material.Poisson_r2 + " " + material.Poisson_T1 + " " + material.Poisson_T2 + " " + material.Poisson_T3 + " &");
                                    sr.WriteLine(ConvTension(material.ft) + " " + material.ft_r2 + " " + material.ft_T1 + " " + material.ft_T2 + " " + material.ft_T3 + " &");
                                    sr.WriteLine(ConvTension(material.a) + " " + material.a_r2 + " " + material.a_T1 + " " + material.a_T2 + " " + material.a_T3 + " &");
                                    sr.WriteLine(ConvTension(material.EpsTh) + " " + material.EpsTh_r2 + " " + material.EpsTh_T1 + " " + material.EpsTh_T2 + " " + material.EpsTh_T3 + " &");
                                    sr.WriteLine(ConvTension(material.fc) + " " + material.fc_r2 + " " + material.fc_T1 + " " + material.fc_T2 + " " + material.fc_T3 + " &");
                                    sr.WriteLine(ConvPure(material.Sc) + " " + ConvPure(material.Rc) + " " + ConvPure(material.Mc) + " " + ConvPure(material.Bc) + " " + ConvPure(material.Bs) + " " + ConvPure(material.PhiS) + " " + ConvPure(material.GammaS));
                                    break;
                                default:
                                    break;
                            }
                        }
                        #endregion
                        #region Elastic
                        if (t.PurposeType == PurposeTypeEnum.ElasticMaterial)
                        {
                            ElasticIsotropicMaterial material = t as ElasticIsotropicMaterial;
                            idTemplate++;
                            material.NameBradevia = "MAT" + idTemplate;
                            sr.WriteLine("#" + material.NameBradevia + " = " + material.Name);
                            sr.WriteLine(material.NameBradevia + " beth " + ConvTension(material.E) + " " + ConvPure(material.Poisson));
                        }
                        #endregion
                    }
                }
                #endregion

                #region SEZIONI

                sr.WriteLine("# ==================================");
                sr.WriteLine("# Sections");
                sr.WriteLine("# ==================================");
                sr.WriteLine("#");
                sr.WriteLine("sections");
                sr.WriteLine("sec.name type mat.name dimensions");

                LogAnalysisEvent_RaiseEvent("Sections..");
                idTemplate = 0;
                end2 = model.Collections.Templates.Count;

                for (int j = 0; j < end2; j++)
                {
                    ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                    KeyValuePair<int, TemplateBase> keyValPair = model.Collections.Templates.ElementAt(j);
                    TemplateBase t = keyValPair.Value;
                    switch (t.PurposeType)
                    {
                        #region Rectangular
                        case PurposeTypeEnum.RectangularSection:
                            {
                                // Unused sections are skipped here too, so the SEC numbers match
                                // the single-file writer.
                                if (!ModelManagement.ComputationalElementsOperations.FrameOperations.CatchIfTemplateIsUsed(t, model.Collections)) continue;
                                RectangularSectionTemplate sec = t as RectangularSectionTemplate;
                                idTemplate++;
                                sec.NameBradevia = "SEC" + idTemplate;
                                sr.WriteLine("#" + sec.NameBradevia + " = " + sec.Name);
                                if (sec.IsReinforced)
                                {
                                    sr.WriteLine(sec.NameBradevia + " rcts " + model.Collections.Templates[sec.ReinforcementMaterialKey].NameBradevia + " "
                                    + model.Collections.Templates[sec.UnconfinedMaterialKey].NameBradevia + " "
                                    + model.Collections.Templates[sec.ConfinedMaterialKey].NameBradevia + " "
                                    + ConvLen(sec.Df) + " "
                                    + ConvLen(sec.Dw) + " "
                                    + ConvLen(sec.df) + " "
                                    + ConvLen(sec.dw) + " "
                                    + ConvLen(sec.Bf) + " "
                                    + ConvLen(sec.Bw) + " "
                                    + ConvLen(sec.bf) + " "
                                    + ConvLen(sec.bw) + " "
                                    + sec.ReinforcementInfo(unit));
                                }
                                else
                                {
                                    sr.WriteLine(sec.NameBradevia + " rss " + model.Collections.Templates[sec.MaterialKey].NameBradevia + " " + ConvLen(sec.B) + " " + ConvLen(sec.H));
                                }
                            }
                            break;
                        #endregion

                        #region Slab
                        case PurposeTypeEnum.SlabCompositeSection:
                            {
                                if (!Slab.CatchIfTemplateIsUsed(t, model.Collections)) continue;
                                SlabCompositeSectionTemplate composite = t as SlabCompositeSectionTemplate;
                                idTemplate++;
                                composite.NameBradevia = "SEC" + idTemplate;
                                sr.WriteLine("#" + composite.NameBradevia + " = " + composite.Name);
                                sr.WriteLine(composite.NameBradevia + " cslb "
                                                + model.Collections.Templates[composite.DeckParallelMaterialKey].NameBradevia + " "
                                                + model.Collections.Templates[composite.DeckOrthoMaterialKey].NameBradevia + " "
                                                + model.Collections.Templates[composite.ReinforcementMaterialKey].NameBradevia + " "
                                                + model.Collections.Templates[composite.MaterialKey].NameBradevia + " "
                                                + ConvLen(composite.T) + " "
                                                + ConvLen(composite.H) + " "
                                                + ConvPure(composite.R) + " "
                                                + ConvLen(composite.Td) + " " // trasverse ribs thick
                                                + ConvLen(composite.Tx1()) + " " // taping buffer thick (X) zero 
                                                + ConvLen(composite.Dx1) + " "
                                                + ConvLen(composite.Ty1()) + " "
                                                + ConvLen(composite.Dy1) + " "
                                                + ConvLen(composite.Tx2()) + " "
                                                + ConvLen(composite.Dx2) + " "
                                                + ConvLen(composite.Ty2()) + " "
                                                + ConvLen(composite.Dy2)
                                                );
                                break;
                            }
                        #endregion
                    }
                }

                #endregion

                #region Retrieve all analyses to restart

                int initialKeyAnalysis = An.InitialAnalysisKey;
                var reStartSequence = new List<Objects.ElementStates.AnalysisReference>();
                reStartSequence.Add(new Objects.ElementStates.AnalysisReference(An.Key, Combination));
                
                while (initialKeyAnalysis > 0)
                {
                    Analysis precAn = AllAnalyses[initialKeyAnalysis];
                    int combiantionKeyOfprecAn = precAn.States.ContainsKey(Combination) ? Combination : precAn.States.First().Key;
                    reStartSequence.Add(new Objects.ElementStates.AnalysisReference(initialKeyAnalysis, combiantionKeyOfprecAn));

                    initialKeyAnalysis = precAn.InitialAnalysisKey;
                }

                // A modal run always generates its loads from entry 0, which is this analysis. The
                // two warning lines are logged every time, whatever the chain length.
                if (An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                {
                    Logger.Log("Unable to run analysis " + An.Name + " (" + Combination.ToString() + ") because restart from more than one analysis. ", DebugLevel.Warning);
                    Logger.Log("Restart sequence of the analysis: " + An.Name + " (" + Combination.ToString() + ")", DebugLevel.Default);
                    int analysisKey = reStartSequence[0].AnalysisKey;
                    int combinationKey = reStartSequence[0].CombinationKey;
                    Analysis analysis = AllAnalyses[analysisKey];
                    ModelLoadOperations.GenerateLoadsForPushOverAnalysis(model.Collections, analysis, combinationKey, false);
                }

                if (reStartSequence.Count > 2)
                {
                    Logger.Log("Unable to run analysis " + An.Name + " (" + Combination.ToString() + ") because restart from more than one analysis. ", DebugLevel.Warning);
                    Logger.Log("Restart sequence of the analysis: " + An.Name + " (" + Combination.ToString() + ")", DebugLevel.Default);
                    int count = 1;
                    for (int i = reStartSequence.Count - 1; i >= 0; i--)
                    {
                        int analysisKey = reStartSequence[i].AnalysisKey;
                        int combinationKey = reStartSequence[i].CombinationKey;
                        Analysis analysis = AllAnalyses[analysisKey];
                        Logger.Log(count.ToString() + ") Analyses: " + analysis.Name + " (" + combinationKey.ToString() + ")", DebugLevel.Default);
                        count++;
                    }

                    switch (An.AnalysisTypeEnum)
                    {
                        case TypeAnalysisEnum.DynamicLinear:
                        case TypeAnalysisEnum.DynamicNonLinear:
                        case TypeAnalysisEnum.Modal:
                            int analysisKey = reStartSequence[0].AnalysisKey;
                            int combinationKey = reStartSequence[0].CombinationKey;
                            Analysis analysis = AllAnalyses[analysisKey];
                            ModelLoadOperations.GenerateLoadsForPushOverAnalysis(model.Collections, analysis, combinationKey, false);

                            break;
                        default:
                            break;
                    }
                }

                #endregion

                #region GRUPPI

                List<string> GroupNames = new List<string>();
                string NomeGruppo = "";
                string headerTable = null;
                sr.WriteLine("# ==================================");
                sr.WriteLine("# G R O U P S");
                sr.WriteLine("# ==================================");
                sr.WriteLine("#");
                sr.WriteLine("groups");
                // frames

                LogAnalysisEvent_RaiseEvent("Groups..");
                LogAnalysisEvent_RaiseEvent("Groups: Frame..");

                end2 = model.Collections.Frames.Count;
                // Frames outside this group get no group name written in this file.
                if (masterGroup.N > 0)
                {
                    for (int j = 0; j < end2; j++)
                    {
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                        KeyValuePair<int, Frame> keyValPair = model.Collections.Frames.Collection.ElementAt(j);
                        Frame f0 = keyValPair.Value.GetAs<Frame>();
                        if (CheckInGroup(masterGroup, f0))
                        {
                            Frame f = f0;
                            FrameSectionTemplateBase sec = model.Collections.Templates[f0.SectionTemplateKey] as FrameSectionTemplateBase;
                            string NameSection = sec.NameBradevia;
                            switch (f0.TypeBradevia)
                            {
                                case typeBeamBradeviaEnum.cbp3:
                                    headerTable = "grp.name sec.name monitoring.point";
                                    NomeGruppo = NameSection + " " + sec.GetMonitoringPoints();
                                    SetGroupNameBeam(ref GroupNames, ref f, headerTable, NomeGruppo, sr);
                                    break;
                                case typeBeamBradeviaEnum.qel3:
                                    headerTable = "grp.name sec.name";
                                    NomeGruppo = NameSection;
                                    SetGroupNameBeam(ref GroupNames, ref f, headerTable, NomeGruppo, sr);
                                    break;
                                case typeBeamBradeviaEnum.qph3:
                                    headerTable = "grp.name sec.name subdivision";
                                    NomeGruppo = NameSection + " " + f0.AutoSubdivisionBradevia;
                                    SetGroupNameBeam(ref GroupNames, ref f, headerTable, NomeGruppo, sr);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }

                // Mass
                if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear || An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                {
                    headerTable = "grp.name   mass";
                    GroupNames.Clear();
                    end2 = model.Collections.Frames.Count;

                    LogAnalysisEvent_RaiseEvent("Groups: Frame mass elements..");

                    // Unlike the other tables, mass groups are written for every frame, whether or
                    // not it belongs to this group.
                    if (masterGroup.N > 0)
                    {
                        for (int j = 0; j < end2; j++)
                        {
                            ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                            KeyValuePair<int, Frame> keyValPair = model.Collections.Frames.Collection.ElementAt(j);
                            Frame f0 = keyValPair.Value.GetAs<Frame>();
                            Frame f = f0;
                            FrameSectionTemplateBase sec = model.Collections.Templates[f0.SectionTemplateKey] as FrameSectionTemplateBase;
                            double A = sec.GetA();
                            MaterialBase mat = model.Collections.Templates[sec.GetMaterialKey()] as MaterialBase;
                            double massLength = 0;
                            Vector3 QxQyQz = new Vector3((float)f0.Qx1, (float)f0.Qy1, (float)f0.Qz1);
                            if (QxQyQz.Length() > 0)
                            {
                                massLength = QxQyQz.Length() / 981.6F * 10d;
                            }
                            else
                            {
                                massLength = 10 * mat.GetGamma() * A / 981.6;
                            }
                            NomeGruppo = massLength.ToString("E6").Replace(',', '.');
                            SetGroupNameLinearMass(ref GroupNames, ref f, headerTable, NomeGruppo, sr);
                        }
                    }
                }
                // Link
                headerTable = "grp.name       stiffness.parameters";
                GroupNames.Clear();

                LogAnalysisEvent_RaiseEvent("Groups: Links..");

                end2 = model.Collections.Links.Count;
                if (masterGroup.N > 0)
                {
                    for (int j = 0; j < end2; j++)
                    {
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                        KeyValuePair<int, Link> keyValPair = model.Collections.Links.Collection.ElementAt(j);
                        Link f0 = keyValPair.Value.GetAs<Link>();
                        if (CheckInGroup(masterGroup, f0))
                        {
                            Link f = f0;
                            NomeGruppo = f0.GetProperties();
                            SetGroupNameLink(ref GroupNames, ref f, headerTable, NomeGruppo, sr);
                            sr.Flush();
                        }
                    }
                }
                // Slab
                LogAnalysisEvent_RaiseEvent("Groups: Slab..");

                headerTable = "grp.name    sec.name    type    gauss.points    density    options";
                GroupNames.Clear();
                end2 = model.Collections.Slabs.Count;
                if (masterGroup.N > 0)
                {
                    for (int j = 0; j < end2; j++)
                    {
                        KeyValuePair<int, Slab> keyValPair = model.Collections.Slabs.Collection.ElementAt(j);
                        Slab slab0 = keyValPair.Value.GetAs<Slab>();

                        SlabCompositeSectionTemplate slabtemplate = model.Collections.Templates[slab0.SectionKey] as SlabCompositeSectionTemplate;
                        MaterialBase mat = model.Collections.Templates[slabtemplate.MaterialKey] as MaterialBase;

                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);

                        // Peso specifico
                        float gamma = 0;
                        Vector3 QxQyQz = new Vector3((float)slab0.Qx, (float)slab0.Qy, (float)slab0.Qz);
                        if (QxQyQz.Length() > 0)
                        {
                            QxQyQz = slab0.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(QxQyQz);
                            gamma = QxQyQz.Length() / ((slabtemplate.H + slabtemplate.T)* 981.6f);
                        }
                        else
                        {
                            gamma = Convert.ToSingle(mat.GetGamma() / 981.6);
                        }
                        Slab f = slab0;
                        NomeGruppo = slabtemplate.NameBradevia + " " +
                                     slab0.GetCrossSection() + " " +
                                     ConvPure(slab0.GaussX) + " " +
                                     ConvPure(slab0.GaussY) + " " +
                                     ConvPure(slab0.GaussZ) + " " +
                                     ConvDensity(gamma) + " " +
                                     slab0.BradeviaType;
                        SetGroupNameSlabs(ref GroupNames, ref f, headerTable, NomeGruppo, sr);
                    }
                }

                #endregion

                #region PartitionedBoundary
                // One part group is written per child partition, with the number of nodes it
                // shares with its siblings.
                if (masterGroup.ChildrenKeys.Count > 0)
                {
                    LogAnalysisEvent_RaiseEvent("Groups: Partition..");
                    sr.WriteLine("type = part");
                    sr.WriteLine("grp.name   \tnodes    ");
                    end2 = masterGroup.ChildrenKeys.Count;
                    for (int j = 0; j < end2; j++)
                    {
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                        KeyElementTypePair KPairChild = masterGroup.ChildrenKeys.ElementAt(j);
                        GroupObjects child = model.Collections.Templates[KPairChild.Key] as GroupObjects;
                        // The parent key is set here so that, when the child's own file is written
                        // later, it can find its parent for the partitioned.boundary block.
                        child.ParentKey = masterGroup.Key;
                        int NumNodesBoundary = 0;
                        int GroupsCount = masterGroup.ChildrenKeys.Count;
                        for (int i = 0; i < GroupsCount; i++)
                        {
                            KeyElementTypePair KPairSibling = masterGroup.ChildrenKeys.ElementAt(i);
                            GroupObjects sibling = model.Collections.Templates[KPairSibling.Key] as GroupObjects;
                            if (sibling.Key != child.Key)
                            {
                                // A node shared with two siblings is counted once for each
                                // sibling.
                                List<int> nListToAdd = ModelOperations.FindListNodeBetweenTwoGroups(ref model.Collections, child, sibling);
                                NumNodesBoundary += nListToAdd.Count;
                            }
                        }
                        // Stored for later use: the connectivity block below closes the &
                        // continuation when this count is reached, and the child's own file uses
                        // it to decide whether to write a boundary.
                        child.NumNodesBoundary = NumNodesBoundary;
                        sr.WriteLine("# " + child.GetGroupNameBradevia() + " = Group " + child.Name);
                        sr.WriteLine(child.GetGroupNameBradevia() + " " + NumNodesBoundary);
                        sr.Flush();
                    }
                }
                #endregion

                #region NODI STRUTTURALI
                sr.WriteLine("# ==================================");
                sr.WriteLine("# Structural nodes");
                sr.WriteLine("# ==================================");
                sr.WriteLine("#");
                sr.WriteLine("structural");
                sr.WriteLine("nod.n x y z");

                LogAnalysisEvent_RaiseEvent("Structural nodes..");

                // Collects every node key written so far. Boundary nodes already in the list are
                // not written again, and the first entry receives the zero load below.
                List<int> nlist = new List<int>();
                end2 = model.Collections.NodeC.Collection.Count;
                if (masterGroup.N > 0)
                {
                    for (int j = 0; j < end2; j++)
                    {
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                        KeyValuePair<int, NodeC> keyValPair = model.Collections.NodeC.Collection.ElementAt(j);
                        NodeC nc = keyValPair.Value.GetAs<NodeC>();
                        // A node is in the group when any element attached to it is in the group.
                        if (IsNodeCinGroup(model, nc, masterGroup))
                        {
                            Node n = model.Collections.Nodes.Get(nc.NodeKey).GetAs<Node>();
                            sr.WriteLine(n.Key + " " + ConvLen(n.X) + " " + ConvLen(n.Y) + " " + ConvLen(n.Z));
                            sr.Flush();
                            nlist.Add(n.Key);
                        }
                    }
                }

                #endregion

                #region NODI PARTITION BOUNDARY BOUNDARY
                if (masterGroup.ChildrenKeys.Count > 0)
                {
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# Boundary nodes");
                    sr.WriteLine("# ==================================");

                    LogAnalysisEvent_RaiseEvent("Boundary nodes..");

                    headerTable = "grp.name   \tnodes    symmetric.stiffness";
                    end2 = masterGroup.ChildrenKeys.Count;
                    for (int j = 0; j < end2; j++)
                    {
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                        KeyElementTypePair KPairChild = masterGroup.ChildrenKeys.ElementAt(j);
                        GroupObjects child = model.Collections.Templates[KPairChild.Key] as GroupObjects;
                        int NumNodesBoundary = 0;
                        int GroupsCount = masterGroup.ChildrenKeys.Count;
                        for (int i = 0; i < GroupsCount; i++)
                        {
                            KeyElementTypePair KPairSibling = masterGroup.ChildrenKeys.ElementAt(i);
                            GroupObjects sibling = model.Collections.Templates[KPairSibling.Key] as GroupObjects;
                            if (sibling.Key != child.Key)
                            {
                                List<int> nListToAdd = ModelOperations.FindListNodeBetweenTwoGroups(ref model.Collections, child, sibling);
                                NumNodesBoundary += nListToAdd.Count;
                                foreach (int n in nListToAdd)
                                {
                                    if (!nlist.Contains(n))
                                    {
                                        Node nodeFromList = model.Collections.Nodes.Get(n).GetAs<Node>();
                                        sr.WriteLine(nodeFromList.Key + " " + ConvLen(nodeFromList.X) + " " + ConvLen(nodeFromList.Y) + " " + ConvLen(nodeFromList.Z));
                                        sr.Flush();
                                        nlist.Add(nodeFromList.Key);
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                #region NODI NON STRUTTURALI

                LogAnalysisEvent_RaiseEvent("Non structural nodes..");

                // Set to false when the header is first written. It is shared by the frame and
                // link loops, so the header appears once, and only if some element belongs to the
                // group.
                bool headerPending = true;
                end2 = model.Collections.Frames.Count;
                if (masterGroup.N > 0)
                {
                for (int j = 0; j < end2; j++)
                {
                    ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                    KeyValuePair<int, Frame> keyValPair = model.Collections.Frames.Collection.ElementAt(j);
                    Frame f = keyValPair.Value.GetAs<Frame>();
                    if (CheckInGroup(masterGroup, f))
                    {
                        if (headerPending)
                        {
                            headerPending = false;
                            sr.WriteLine("# ==================================");
                            sr.WriteLine("# Non structural nodes");
                            sr.WriteLine("# ==================================");
                            sr.WriteLine("#");
                            sr.WriteLine("non.structural  ");
                            sr.WriteLine("nod.name x y z");
                        }
                        Vector3 node = model.Collections.Nodes.Get(f.NodeKey1).GetAs<Node>().Point + f.ReferenceSystemE2;
                        sr.WriteLine(f.NodeNonStructuralNameBradevia() + " " + ConvLen(node.X) + " " + ConvLen(node.Y) + " " + ConvLen(node.Z));
                        sr.Flush();
                    }
                }
                }
                end2 = model.Collections.Links.Count;
                if (masterGroup.N > 0)
                {
                    for (int j = 0; j < end2; j++)
                    {
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                        KeyValuePair<int, Link> keyValPair = model.Collections.Links.Collection.ElementAt(j);
                        Link f = keyValPair.Value.GetAs<Link>();
                        if (CheckInGroup(masterGroup, f))
                        {
                            if (headerPending)
                            {
                                headerPending = false;
                                sr.WriteLine("# ==================================");
                                sr.WriteLine("# Non structural nodes");
                                sr.WriteLine("# ==================================");
                                sr.WriteLine("#");
                                sr.WriteLine("non.structural  ");
                                sr.WriteLine("nod.name x y z");
                            }
                            // A link whose first node cannot be resolved is skipped, and no line
                            // is written for it.
                            try
                            {
                                Vector3 node = model.Collections.Nodes.Get(f.NodeKey1).GetAs<Node>().Point + f.ReferenceSystemE2;
                                sr.WriteLine(f.NodeNonStructuralNameBradevia() + " " + ConvLen(node.X) + " " + ConvLen(node.Y) + " " + ConvLen(node.Z));
                                sr.Flush();
                            }
                            catch (Exception ex) { string error = ex.Message + " " + ex.Source; }
                        }
                    }
                }
                #endregion

                #region element connectivity
                sr.WriteLine("# ==================================");
                sr.WriteLine("# ELEMENT.CONNECTIVITY");
                sr.WriteLine("# ==================================");
                sr.WriteLine("#");
                sr.WriteLine("element.connectivity");
                sr.WriteLine("elm.name grp.name nod.name");
                sr.WriteLine("#");

                // Partition Boundaries
                LogAnalysisEvent_RaiseEvent("Element connectivity..");

                if (masterGroup.ChildrenKeys.Count > 0)
                {
                    headerTable = "grp.name   \tnodes    symmetric.stiffness";
                    end2 = masterGroup.ChildrenKeys.Count;
                    for (int j = 0; j < end2; j++)
                    {
                        ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                        KeyElementTypePair KPairChild = masterGroup.ChildrenKeys.ElementAt(j);
                        GroupObjects child = model.Collections.Templates[KPairChild.Key] as GroupObjects;
                        if (child.NumNodesBoundary > 0)
                        {
                            sr.WriteLine("# ==================================");
                            sr.WriteLine("# Partition: " + child.Name);
                            sr.WriteLine("# ==================================");
                            // The partition element uses the group name both as element name and
                            // as group name. The & means the list of boundary nodes follows.
                            sr.WriteLine(child.GetGroupNameBradevia() + " " + child.GetGroupNameBradevia() + " &");

                            int NumNodesBoundary = 0;
                            int GroupsCount = masterGroup.ChildrenKeys.Count;
                            for (int i = 0; i < GroupsCount; i++)
                            {
                                KeyElementTypePair KPairSibling = masterGroup.ChildrenKeys.ElementAt(i);
                                GroupObjects sibling = model.Collections.Templates[KPairSibling.Key] as GroupObjects;
                                if (sibling.Key != child.Key)
                                {
                                    List<int> nListToAdd = ModelOperations.FindListNodeBetweenTwoGroups(ref model.Collections, child, sibling);
                                    foreach (int n in nListToAdd)
                                    {
                                        NumNodesBoundary++;
                                        Node nodeFromList = model.Collections.Nodes.Get(n).GetAs<Node>();
                                        // The last node is written without &, which ends the
                                        // record. The running count must reach the
                                        // NumNodesBoundary stored above for this to happen.
                                        if (NumNodesBoundary == child.NumNodesBoundary)
                                        {
                                            sr.WriteLine(nodeFromList.Key);
                                        }
                                        else
                                        {
                                            sr.WriteLine(nodeFromList.Key + " &");
                                        }
                                        sr.Flush();
                                    }
                                }
                            }
                        }
                    }
                }

                if (masterGroup.N > 0)
                {
                    if (model.Collections.Frames.Collection.Count > 0)
                    {
                        sr.WriteLine("# ==================================");
                        sr.WriteLine("# FRAME ELEMENT.CONNECTIVITY");
                        sr.WriteLine("# ==================================");
                        end2 = model.Collections.Frames.Count;
                        for (int j = 0; j < end2; j++)
                        {
                            ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                            KeyValuePair<int, Frame> keyValPair = model.Collections.Frames.Collection.ElementAt(j);
                            Frame f = keyValPair.Value.GetAs<Frame>();
                            if (CheckInGroup(masterGroup, f))
                            {
                                sr.WriteLine("F" + f.Key + " " + f.GroupNameBradevia + " " + f.NodeKey1 + " " + f.NodeKey2 + " " + f.NodeNonStructuralNameBradevia());
                                sr.Flush();
                            }
                        }
                        sr.WriteLine("# ");
                        if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear || An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                        {
                            sr.WriteLine("# ==================================");
                            sr.WriteLine("# LINEAR MASS ELEMENT.CONNECTIVITY");
                            sr.WriteLine("# ==================================");
                            end2 = model.Collections.Frames.Count;

                            for (int j = 0; j < end2; j++)
                            {
                                ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                                KeyValuePair<int, Frame> keyValPair = model.Collections.Frames.Collection.ElementAt(j);
                                Frame f = keyValPair.Value.GetAs<Frame>();
                                if (CheckInGroup(masterGroup, f))
                                {
                                    sr.WriteLine("M" + f.Key + " " + f.GroupNameLinearMassBradevia + " " + f.NodeKey1 + " " + f.NodeKey2);
                                    sr.Flush();
                                }
                            }
                            sr.WriteLine("# ");
                        }
                    }
                    if (model.Collections.Links.Collection.Count > 0)
                    {
                        sr.WriteLine("# ==================================");
                        sr.WriteLine("# LINK ELEMENT.CONNECTIVITY");
                        sr.WriteLine("# ==================================");
                        end2 = model.Collections.Links.Count;
                        for (int j = 0; j < end2; j++)
                        {
                            ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                            KeyValuePair<int, Link> keyValPair = model.Collections.Links.Collection.ElementAt(j);
                            Link lnk = keyValPair.Value.GetAs<Link>();
                            if (CheckInGroup(masterGroup, lnk))
                            {
                                sr.WriteLine("Lk" + lnk.Key + " " + lnk.GroupNameBradevia + " " + lnk.NodeKey1 + " " + lnk.NodeKey2 + " " + lnk.NodeNonStructuralNameBradevia());
                                sr.Flush();
                            }
                        }
                        sr.WriteLine("# ");
                    }

                    if (model.Collections.Slabs.Collection.Count > 0)
                    {
                        sr.WriteLine("# ==================================");
                        sr.WriteLine("# SLAB ELEMENT.CONNECTIVITY");
                        sr.WriteLine("# ==================================");
                        end2 = model.Collections.Slabs.Count;
                        for (int j = 0; j < end2; j++)
                        {
                            ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                            KeyValuePair<int, Slab> keyValPair = model.Collections.Slabs.Collection.ElementAt(j);
                            Slab slab = keyValPair.Value.GetAs<Slab>();
                            if (CheckInGroup(masterGroup, slab))
                            {
                                sr.WriteLine("SL" + slab.Key + " " + slab.GroupNameBradevia + " " + slab.NodeKeys[0] + " " + slab.NodeKeys[1] + " " + slab.NodeKeys[2] + " " + slab.NodeKeys[3]);
                                sr.Flush();
                            }
                        }
                        sr.WriteLine("# ");
                    }
                }
                #endregion

                #region PartitionedBoundary
                // Written only in a child's file: the main group has no parent boundary.
                if (An.MainGroupKey != masterGroup.Key && model.Collections.Templates.ContainsKey(masterGroup.ParentKey))
                {
                    GroupObjects parent = model.Collections.Templates[masterGroup.ParentKey] as GroupObjects;
                    GroupObjects child = masterGroup;
                    if (child.NumNodesBoundary > 0)
                    {
                        sr.WriteLine("# ==================================");
                        sr.WriteLine("# Partitioned.boundary");
                        sr.WriteLine("# Parent: " + parent.Name);
                        sr.WriteLine("# Childreen: " + masterGroup.Name);
                        sr.WriteLine("# ==================================");

                        sr.WriteLine("partitioned.boundary");
                        // The parent always has rank 0.
                        sr.WriteLine("parent.rank = 0");
                        sr.WriteLine("nod.name");

                        LogAnalysisEvent_RaiseEvent("Partitioned boundary..");

                        int NumNodesBoundary = 0;
                        int GroupsCount = parent.ChildrenKeys.Count;
                        for (int i = 0; i < GroupsCount; i++)
                        {
                            ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(i)) / (GroupsCount) * 100);
                            KeyElementTypePair KPairSibling = parent.ChildrenKeys.ElementAt(i);
                            GroupObjects sibling = model.Collections.Templates[KPairSibling.Key] as GroupObjects;
                            if (sibling.Key != child.Key)
                            {
                                List<int> nListToAdd = ModelOperations.FindListNodeBetweenTwoGroups(ref model.Collections, child, sibling);
                                foreach (int n in nListToAdd)
                                {
                                    NumNodesBoundary++;
                                    Node nodeFromList = model.Collections.Nodes.Get(n).GetAs<Node>();
                                    // One node per line, in sibling order, matching the order used
                                    // for the parent's part element.
                                    sr.WriteLine(nodeFromList.Key);
                                    sr.Flush();
                                }
                            }
                        }
                        sr.WriteLine("# Num.nodes = " + NumNodesBoundary);
                        sr.WriteLine("# ");
                    }
                }
                #endregion

                #region RESTRAINT

                if (model.Collections.Restraints.Collection.Count > 0)
                {
                    headerPending = true;
                    end2 = model.Collections.Restraints.Count;
                    if (masterGroup.N > 0)
                    {
                        for (int j = 0; j < end2; j++)
                        {
                            ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                            KeyValuePair<int, Restraint> keyValPair = model.Collections.Restraints.Collection.ElementAt(j);
                            Restraint r = keyValPair.Value.GetAs<Restraint>();
                            if (CheckInGroup(masterGroup, r))
                            {
                                if (headerPending)
                                {
                                    headerPending = false;
                                    sr.WriteLine("# ==================================");
                                    sr.WriteLine("# RESTRAINTS ELEMENT.CONNECTIVITY");
                                    sr.WriteLine("# ==================================");
                                    sr.WriteLine("restraints");
                                    sr.WriteLine("nod.name direction");

                                    LogAnalysisEvent_RaiseEvent("Restraints..");
                                }
                                if (r.Type == TypeRestraintEnum.Fixed)
                                {
                                    sr.WriteLine(r.NodeKey1 + " " + r.restrainBradevia(Ax, Ay, Az));
                                    sr.Flush();
                                }
                            }
                        }
                    }
                    sr.WriteLine("# ");
                }

                #endregion

                #region DynamicLoad
                if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear)
                {
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# INTEGRATION SCHEMES");
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("#");
                    sr.WriteLine("integration.scheme");

                    switch (An.BradeviaIntegrationScheme)
                    {
                        case BradeviaIntegrationSchemeEnum.Newmark:
                            sr.WriteLine("scheme = newmark");
                            sr.WriteLine("beta = " + ConvPure(An.DynamicBeta));
                            sr.WriteLine("gamma = " + ConvPure(An.DynamicGamma));
                            break;
                        case BradeviaIntegrationSchemeEnum.HHT:
                            sr.WriteLine("scheme = hilber.hughes.taylor");
                            sr.WriteLine("alpha = " + ConvPure(An.DynamicAlfa));
                            break;
                    }

                    LogAnalysisEvent_RaiseEvent("Linear curves..");

                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# LINEAR CURVES");
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("linear.curves");
                    sr.WriteLine("start.time = " + start_time.Value.ToString().Replace(",", "."));
                    if (Ax)
                    {
                        sr.WriteLine("#");
                        sr.WriteLine("crv.name = ex");
                        sr.WriteLine("file = " + Path.GetFileName(fileAccX));
                        sr.WriteLine("first.line = 1");
                        sr.WriteLine("last.line = " + Convert.ToString(len));
                        sr.WriteLine("format = (1x,2(e15.7,1x))");
                    }
                    if (Ay)
                    {
                        sr.WriteLine("#");
                        sr.WriteLine("crv.name = ey");
                        sr.WriteLine("file = " + Path.GetFileName(fileAccY));
                        sr.WriteLine("first.line = 1");
                        sr.WriteLine("last.line = " + Convert.ToString(len));
                        sr.WriteLine("format = (1x,2(e15.7,1x))");
                    }
                    if (Az)
                    {
                        sr.WriteLine("#");
                        sr.WriteLine("crv.name = ez");
                        sr.WriteLine("file = " + Path.GetFileName(fileAccZ));
                        sr.WriteLine("first.line = 1");
                        sr.WriteLine("last.line = " + Convert.ToString(len));
                        sr.WriteLine("format = (1x,2(e15.7,1x))");
                    }
                    sr.WriteLine("#");
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# EQUILIBRIUM STAGES");
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# End of stage has to be within the end of the curve, check for it.");
                    sr.WriteLine("equilibrium.stages");
                    sr.WriteLine("end.of.stage    steps");

                    LogAnalysisEvent_RaiseEvent("Equilibrium stages..");

                    foreach (StageItem stageItem in An.StageItems.Values)
                    {
                        sr.WriteLine(ConvPure(stageItem.EndOfStages) + " " + ConvPure(stageItem.Steps));
                    }
                    sr.WriteLine("#");
                }
                #endregion

                #region LOADS
                if (An.AnalysisTypeEnum != TypeAnalysisEnum.Modal)
                {
                    
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# applied.loading");
                    sr.WriteLine("# ==================================");

                    bool AddApplyLoadingLine = true;
                    bool AddApplyLoadingLinePrec = false;
                    string typeload = "";
                    int stepcounter = 1;
                    int countanalisi = reStartSequence.Count;
                    // For nonlinear dynamic runs only the last entry of the chain is written,
                    // which is the oldest analysis. Other types write the whole chain, oldest
                    // first.
                    int start = An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear ? countanalisi - 1 : 0;
                    for (int k = countanalisi - 1; k >= start; k--)
                    {
                        // The load kind and element header are written again for each analysis
                        // of the chain, so proportional loads get their own block.
                        bool AddApplyLoadingStep = true;
                        int analysisKey = reStartSequence[k].AnalysisKey;
                        int combinationKey = reStartSequence[k].CombinationKey;
                        Analysis an2 = AllAnalyses[analysisKey];

                        // With no restart, the loads were already generated before the first file
                        // was written.
                        if (countanalisi > 1)
                        {
                            PrepareModelForAnalysis(model.Collections, an2, combinationKey, PathSessionDir);
                        }

                        #region PushOver
                        #region Carichi previsti per le PushOver
                        int frameLoaded = 1;
                        int slabLoaded = 1;

                        int nodeLoaded = 1;

                        if(An.AnalysisTypeEnum == TypeAnalysisEnum.StaticNonLinear)
                        {
                                if (frameLoaded + slabLoaded + nodeLoaded > 0)
                                {
                                    if (stepcounter == 1 && countanalisi > 1)
                                    {
                                        typeload = "initial.loads";
                                    }
                                    else
                                    {
                                        typeload = "proportional.loads";
                                    }
                                }
                        }
                        else if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear)
                        {
                            if (frameLoaded + slabLoaded + nodeLoaded > 0)
                            {
                                // In the main file of a dynamic run typeload stays empty. Only the
                                // partition files get initial.loads.
                                if (id != 0)
                                {
                                    typeload = "initial.loads";
                                }
                            }
                        }
                        #endregion
                        LogAnalysisEvent_RaiseEvent("applied.loading (" + typeload + ") - loads from analysis: " + An.Name);
                        #endregion

                        #region Frame

                        if (masterGroup.N > 0 && frameLoaded > 0)
                        {
                            LogAnalysisEvent_RaiseEvent("applied.loading - frame loads");
                            end2 = model.Collections.Frames.Count;
                            Vector3 QxQyQz;
                            for (int j = 0; j < end2; j++)
                            {
                                ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                                KeyValuePair<int, Frame> keyValPair = model.Collections.Frames.Collection.ElementAt(j);
                                Frame f = keyValPair.Value.GetAs<Frame>();
                                if (CheckInGroup(masterGroup, f))
                                {
                                    QxQyQz = new Vector3((float)f.Qx1, (float)f.Qy1, (float)f.Qz1);
                                    if (QxQyQz.Length() > 0)
                                    {
                                        if (AddApplyLoadingLine)
                                        {
                                            AddApplyLoadingLine = false;
                                            sr.WriteLine("applied.loading #2995 ");
                                        }
                                        if (AddApplyLoadingStep)
                                        {
                                            AddApplyLoadingStep = false;
                                            sr.WriteLine(typeload);
                                            sr.WriteLine("elm.name type value");
                                        }
                                        QxQyQz = f.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(QxQyQz);
                                        // Records that this file now contains some loading line,
                                        // which decides below whether the zero load is needed.
                                        AddApplyLoadingLinePrec = true;
                                        sr.WriteLine("F" + f.Key + " udl1 " + ConvForcePerLen(QxQyQz.X) + " " + ConvForcePerLen(QxQyQz.Y) + " " + ConvForcePerLen(QxQyQz.Z));
                                    }
                                }
                            }
                        }
                        #endregion

                        #region Slab

                        if (masterGroup.N > 0 && slabLoaded > 0)
                        {
                            LogAnalysisEvent_RaiseEvent("applied.loading - slab loads");
                            end2 = model.Collections.Slabs.Count;
                            Vector3 QxQyQz;
                            for (int j = 0; j < end2; j++)
                            {
                                ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                                KeyValuePair<int, Slab> keyValPair = model.Collections.Slabs.Collection.ElementAt(j);
                                Slab slab = keyValPair.Value.GetAs<Slab>();
                                if (CheckInGroup(masterGroup, slab))
                                {
                                    QxQyQz = new Vector3((float)slab.Qx, (float)slab.Qy, (float)slab.Qz);
                                    if (QxQyQz.Length() > 0)
                                    {
                                        if (AddApplyLoadingLine)
                                        {
                                            AddApplyLoadingLine = false;
                                            sr.WriteLine("applied.loading  #3035 ");
                                        }
                                        if (AddApplyLoadingStep)
                                        {
                                            AddApplyLoadingStep = false;
                                            sr.WriteLine(typeload);
                                            sr.WriteLine("elm.name type value");
                                        }
                                        QxQyQz = slab.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(QxQyQz);
                                        AddApplyLoadingLinePrec = true;
                                        sr.WriteLine("SL" + slab.Key + " udl1 " + ConvForcePerSurface(QxQyQz.X) + " " + ConvForcePerSurface(QxQyQz.Y) + " " + ConvForcePerSurface(QxQyQz.Z));
                                    }
                                }

                            }
                        }
                        #endregion

                        #region NodeC

                        if (masterGroup.N > 0 && nodeLoaded > 0)
                        {
                            bool AddApplyLoadingLine2 = true;
                            end2 = model.Collections.NodeC.Collection.Count;
                            LogAnalysisEvent_RaiseEvent("applied.loading - node loads");
                            for (int j = 0; j < end2; j++)
                            {
                                ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                                KeyValuePair<int, NodeC> keyValPair = model.Collections.NodeC.Collection.ElementAt(j);
                                NodeC nc = keyValPair.Value.GetAs<NodeC>();
                                if (IsNodeCinGroup(model, nc, masterGroup))
                                {
                                    if (nc.P.Max() != 0 || nc.P.Min() != 0)
                                    {
                                        AddApplyLoadingLinePrec = true;
                                        if (AddApplyLoadingLine)
                                        {
                                            AddApplyLoadingLine = false;
                                            AddApplyLoadingLine2 = false;
                                            sr.WriteLine("applied.loading  # 3076 ");
                                            sr.WriteLine(typeload);
                                            sr.WriteLine("nod.name direction type value");
                                        }
                                        if (AddApplyLoadingLine2)
                                        {
                                            AddApplyLoadingLine2 = false;
                                            sr.WriteLine(typeload);
                                            sr.WriteLine("nod.name direction type value");
                                        }
                                        if (nc.P[0] != 0)
                                            sr.WriteLine(nc.NodeKey + " x force " + ConvForce(nc.P[0]));
                                        if (nc.P[1] != 0) sr.WriteLine(nc.NodeKey + " y force " + ConvForce(nc.P[1]));
                                        if (nc.P[2] != 0) sr.WriteLine(nc.NodeKey + " z force " + ConvForce(nc.P[2]));
                                        if (nc.P[3] != 0) sr.WriteLine(nc.NodeKey + " rx force " + ConvMoment(nc.P[3]));
                                        if (nc.P[4] != 0) sr.WriteLine(nc.NodeKey + " ry force " + ConvMoment(nc.P[4]));
                                        if (nc.P[5] != 0) sr.WriteLine(nc.NodeKey + " rz force " + ConvMoment(nc.P[5]));
                                    }
                                }
                            }
                        }
                        #endregion

                        stepcounter++;
                    }

                    #region dynamic load
                    if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear && model.Collections.Restraints.Count > 0)
                    {
                        headerPending = true;
                        end2 = model.Collections.Restraints.Count;
                        for (int j = 0; j < end2; j++)
                        {
                            ProgressAnalysisEvent_RaiseEvent((Convert.ToDouble(j)) / (end2) * 100);
                            KeyValuePair<int, Restraint> keyValPair = model.Collections.Restraints.Collection.ElementAt(j);
                            Restraint r = keyValPair.Value.GetAs<Restraint>();
                            if (CheckInGroup(masterGroup, r))
                            {
                                if (r.Type == TypeRestraintEnum.Fixed)
                                {
                                    if (headerPending)
                                    {
                                        headerPending = false;
                                        sr.WriteLine("dynamic.loads");
                                        sr.WriteLine("nod.name   direction   type   crv.name   value");
                                    }
                                    AddApplyLoadingLinePrec = true;
                                    DynamicLoad DynamicLoad = An.DynamicLoads.Values.ElementAt(0);
                                    if (Ax)
                                    {
                                        sr.WriteLine(r.NodeKey1 + "   x   a  ex " + DynamicLoad.ScaleFactor);
                                    }
                                    if (Ay)
                                    {
                                        sr.WriteLine(r.NodeKey1 + "   y   a  ey " + DynamicLoad.ScaleFactor);
                                    }
                                    if (Az)
                                    {
                                        sr.WriteLine(r.NodeKey1 + "   z   a  ez " + DynamicLoad.ScaleFactor);
                                    }
                                    sr.Flush();
                                }
                            }
                        }
                    }
                    #endregion

                    // A static nonlinear main file with no loads still needs an applied.loading
                    // block, so a zero force is put on the first structural node written.
                    if (!AddApplyLoadingLinePrec && An.AnalysisTypeEnum == TypeAnalysisEnum.StaticNonLinear && id == 0)
                    {
                        sr.WriteLine("applied.loading ");
                        sr.WriteLine("# Apply a zero fictiocious load");
                        sr.WriteLine("proportional.loads");
                        sr.WriteLine("nod.name direction type value");
                        if (nlist.Count > 0)
                        {
                            sr.WriteLine(nlist.First() + " z force 0");
                        }
                        else
                        {
                            LogAnalysisEvent_RaiseEvent("Error100 in applied.loading definition: unable to find a structural node in order to apply a zero ficticious load");
                        }
                    }

                    #region statico non lineare
                    if (An.AnalysisTypeEnum == TypeAnalysisEnum.StaticNonLinear)
                    {
                        sr.WriteLine("#------------------------------------------------");
                        sr.WriteLine("# Phases");
                        sr.WriteLine("#------------------------------------------------");
                        sr.WriteLine("phases");
                        bool PrintAtLeastAnPhaseLoad = true;
                        bool PrintAtLeastAnPhasePath = true;
                        foreach (BradeviaPhaseItem Phase in An.BradeviaPhases.Values)
                        {
                            switch (Phase.Phase)
                            {
                                case BradeviaPhaseTypeEnum.Force:
                                    if (PrintAtLeastAnPhaseLoad)
                                    {
                                        PrintAtLeastAnPhasePath = true;
                                        PrintAtLeastAnPhaseLoad = false;
                                        sr.WriteLine("load.control");
                                        sr.WriteLine("increment path steps");
                                    }
                                    sr.WriteLine(ConvPure(Phase.Increment) + " " + Phase.GetPath() + " " + Phase.Steps);
                                    break;
                                case BradeviaPhaseTypeEnum.Displacement:
                                    if (PrintAtLeastAnPhasePath)
                                    {
                                        PrintAtLeastAnPhaseLoad = true;
                                        PrintAtLeastAnPhasePath = false;
                                        sr.WriteLine("displacement.control");
                                        sr.WriteLine("nod.name dire increment path steps");
                                    }
                                    ModelPoint mp = model.Collections.ModelPoints.Get(Phase.ModelPointKey) as ModelPoint;
                                    if (mp.ElementType == ElementTypeEnum.Node)
                                    {
                                        Node n = model.Collections.Nodes.Get(mp.ElementKey).GetAs<Node>();
                                        sr.WriteLine(n.Key.ToString() + " " + Phase.DirectionName + " " + ConvPure(Phase.Increment) + " " + Phase.GetPath() + " " + ConvPure(Phase.Steps));
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    #endregion
                }
                #endregion

                if (An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                {
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# EIGEN PROBLEM ");
                    sr.WriteLine("# ==================================");
                    sr.WriteLine(" lanczos");
                    sr.WriteLine("number = " + 3);
                    sr.WriteLine("w.min = 0");
                    sr.WriteLine("w.max = 1.e10");
                    sr.WriteLine("shift = 0");
                    sr.WriteLine("steps = 100");
                    sr.WriteLine(" ");
                    sr.WriteLine("end");
                }
                else
                {
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# Solution of the equations ");
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("#");
                    sr.WriteLine("#");
                    sr.WriteLine("solution.of.equations");
                    // Partition files always use the mumps solver. The single-file writer uses
                    // frontal.
                    sr.WriteLine("solver = mumps # MUMPS = Multifrontal Massively Parallel sparse direct Solver"); 

                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# iterative.strategy");
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("#");
                    sr.WriteLine("iterative.strategy");
                    sr.WriteLine("#");
                    sr.WriteLine("number.of.iterations = " + An.MaxIterations);
                    sr.WriteLine("initial.reformations = " + An.InitialReformations);
                    sr.WriteLine("step.reduction = " + An.StepReduction);
                    sr.WriteLine("divergence.iteration = " + An.DivergenceIteration);
                    sr.WriteLine("maximum.convergence = " + An.MaximumConvergence);
                    sr.WriteLine("#");
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# convergence.criteria");
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("convergence.criteria  ");
                    sr.WriteLine("tolerance = " + ConvPure(An.ConvergenceTolerance));
                    switch (An.BradeviaConvergenceCriteria)
                    {
                        case ConvegenceCriteriaEnum.ForceMoment:
                            sr.WriteLine("force.ref = " + ConvPure(An.ConvergenceToleranceForce));
                            sr.WriteLine("moment.ref = " + ConvPure(An.ConvergenceToleranceMoment));
                            break;
                        case ConvegenceCriteriaEnum.DispRotation:
                            sr.WriteLine("displacement.ref = " + ConvPure(An.ConvergenceToleranceDisplacement));
                            sr.WriteLine("rotation.ref = " + ConvPure(An.ConvergenceToleranceRotation));
                            break;
                        case ConvegenceCriteriaEnum.Work:
                            sr.WriteLine("work.ref = " + ConvPure(An.WorkReference));
                            break;
                    }
                    // maximum.tolerance is written as a comment line here, so the solver ignores
                    // it in partition files.
                    sr.WriteLine("# maximum.tolerance = " + ConvPure(An.MaximumTolerance));
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("# output");
                    sr.WriteLine("# ==================================");
                    sr.WriteLine("#");
                    sr.WriteLine("output");
                    switch (An.AnalysisTypeEnum)
                    {
                        case TypeAnalysisEnum.StaticLinear:
                        case TypeAnalysisEnum.StaticNonLinear:
                        case TypeAnalysisEnum.DynamicLinear:
                        case TypeAnalysisEnum.DynamicNonLinear:
                            sr.Write("frequency " + An.OutputFrequency);
                            if (An.hasStress)
                            {
                                sr.Write(" stress");
                            }
                            if (An.LocalDisplacement)
                            {
                                sr.Write(" local");
                            }
                            break;
                        case TypeAnalysisEnum.Modal:
                            sr.WriteLine("eige " + ConvPure(An.NumberOfEigenModes));
                            break;
                        default:
                            break;
                    }
                    sr.WriteLine(" ");
                    sr.WriteLine("end");

                }

            }

            // Incremented after this file is closed and before the children are written, so each
            // descendant gets the next free suffix.
            id++;
            foreach (KeyElementTypePair KPair in masterGroup.ChildrenKeys)
            {
                MakeFileDatPartition(ref id, model, AllAnalyses, LoadFunctions, An, Combination, PathSessionDir, filename, fileAccX, fileAccY, fileAccZ, Ax, Ay, Az, len, start_time, KPair.Key);

            }

        }

        #endregion

        #region CheckGroup
        /// <summary>
        /// Check if the NodeC e in the group (true) or not (false)
        /// </summary>
        private bool IsNodeCinGroup(Model model, NodeC nc, GroupObjects gr)
        {
            // FirstOrDefault returns a default pair with Key 0 when no attached element belongs to
            // the group. This works only because real element keys are positive.
            return nc.SlaveElements.AsParallel().WithDegreeOfParallelism(DefaultValues.SolverParallelismDegree).FirstOrDefault(x => CheckElementInCollection(gr, model, x)).Key > 0;
        }

        private bool CheckElementInCollection(GroupObjects gr, Model model, KeyElementTypePair x)
        {
            // Looks up the element by key and type and compares its group key with the group's.
            return model.Collections.TryGetElement(x.Key, x.Value).KeyGroupObjects == gr.Key;
        }

        private bool CheckInGroup(GroupObjects gr, Element el)
        {
            return el.KeyGroupObjects == gr.Key;
        }

        #endregion

        #region Metodi di nominazione dei gruppi

        /// <summary>
        /// New groups are numbered by list size + 1, existing ones by position + 1. Both stay valid
        /// because entries are only ever appended.
        /// </summary>
        private string GetGroupNameBeam(List<string> GroupNames)
        {
            return "GrB" + (GroupNames.Count + 1).ToString();
        }

        private string GetGroupNameBeam(int index)
        {
            return "GrB" + (index + 1).ToString();
        }

        /// <summary>
        /// The group is found by element type plus property string. The type.of.element header is
        /// written again only when the type differs from the last group added. A type that returns
        /// after another type gets a second header.
        /// </summary>
        private void SetGroupNameBeam(ref List<string> GroupNames, ref Frame f, string headerTable, string groupNameProperties, StreamWriter writer)
        {
            string TypeBradevia = f.TypeBradevia.ToString();
            string groupSearch = TypeBradevia + " " + groupNameProperties;
            int index = GroupNames.FindIndex(x => x == groupSearch);

            if (index < 0)
            {
                if (GroupNames.Count == 0 || TypeBradevia != GroupNames.LastOrDefault().Split(' ').First())
                {
                    writer.WriteLine("type.of.element = " + TypeBradevia);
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

        private void SetGroupNameLinearMass(ref List<string> GroupNames, ref Frame f, string headerTable, string groupNameProperties, StreamWriter writer)
        {
            // All linear mass groups share this element type, so the header appears once per
            // table.
            string TypeBradevia = "cbm3";
            string groupSearch = TypeBradevia + " " + groupNameProperties;
            int index = GroupNames.FindIndex(x => x == groupSearch);
            if (index < 0)
            {
                if (GroupNames.Count == 0 || TypeBradevia != GroupNames.LastOrDefault().Split(' ').First())
                {
                    writer.WriteLine("type.of.element = " + TypeBradevia);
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

        private void SetGroupNameLink(ref List<string> GroupNames, ref Link lnk, string headerTable, string groupNameProperties, StreamWriter writer)
        {
            string TypeBradevia = lnk.LinkType.ToString();
            string groupSearch = TypeBradevia + " " + groupNameProperties;
            int index = GroupNames.FindIndex(x => x == groupSearch);

            if (index < 0)
            {
                if (GroupNames.Count == 0 || TypeBradevia != GroupNames.LastOrDefault().Split(' ').First())
                {
                    writer.WriteLine("type.of.element = " + TypeBradevia);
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

        private string GetGroupNameSlabs(List<string> GroupNames)
        {
            return "Slb" + (GroupNames.Count + 1).ToString();
        }

        private string GetGroupNameSlabs(int index)
        {
            return "Slb" + (index + 1).ToString();
        }

        private void SetGroupNameSlabs(ref List<string> GroupNames, ref Slab slb, string headerTable, string groupNameProperties, StreamWriter writer)
        {
            // All slab groups share this element type, so the header appears once per table.
            string TypeBradevia = "csl4";
            string groupSearch = TypeBradevia + " " + groupNameProperties;
            int index = GroupNames.FindIndex(x => x == groupSearch);

            if (index < 0)
            {
                if (GroupNames.Count == 0 || TypeBradevia != GroupNames.LastOrDefault().Split(' ').First())
                {
                    writer.WriteLine("type.of.element = " + TypeBradevia);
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

        #endregion

        #region Conversion

        /// <summary>
        /// Values are converted from base units, written in fixed notation to 7 places, and given a
        /// decimal point whatever the culture.
        /// </summary>
        private string ConvPure(float val)
        {
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.Pure, false, 7, "F").Replace(',', '.');
        }

        private string ConvPure(double val)
        {
            // Goes through float, so double values keep only single precision.
            return (ConvPure(Convert.ToSingle(val)));
        }

        private string ConvForcePerLen(float val)
        {
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.ForcePerLen, false, 7, "F").Replace(',', '.');
        }

        private string ConvForcePerSurface(float val)
        {
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.ForcePerSurface, false, 7, "F").Replace(',', '.');
        }

        private string ConvForce(float val)
        {
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.Force, false, 7, "F").Replace(',', '.');
        }

        private string ConvForce(double val)
        {
            return unit.ConvertFromBaseToString(Convert.ToSingle(val), DimensionalFigureEnum.Force, false, 7, "F").Replace(',', '.');
        }

        private string ConvMoment(double val)
        {
            return unit.ConvertFromBaseToString(Convert.ToSingle(val), DimensionalFigureEnum.Moment, false, 7, "F").Replace(',', '.');
        }

        private string ConvTension(float val)
        {
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.Tension, false, 7, "F").Replace(',', '.');
        }

        private string ConvLen(float val)
        {
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.Len, false, 7, "F").Replace(',', '.');
        }

        private string ConvDensity(float val)
        {
            // Density uses exponent notation with 6 digits, since its values can be very small.
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.Density, false, 6, "E").Replace(',', '.');
        }


        #endregion

        #region Preparazione modello
        /// <summary>
        /// Prepara il modello prima di scrivere il file.dat. Quest'ultimo non contiene le informazioni per calcolare i parametri necessari ai calcoli, il seguente metodo li calcola e per determinati elementi aggiunge informazioni al file.dat
        /// </summary>
        /// <param name="Collections"></param>
        internal static void PreliminaryOperations(ref Collections Collections)
        {
            // Builds geometry and a fresh state object for every quad, vertex, solid, truss and
            // frame before the loads are computed.
            List<Node> nodes = new List<Node>();
            SortedList<int, Vector3> Points = new SortedList<int, Vector3>();
            Vector3[] _RigidityOrthonormalVectors = new Vector3[4];

            foreach (Quad q in Collections.Quads.Collection.Values)
            {
                Quad quad = q;
                nodes = new List<Node>();
                for (int i = 0; i < 4; i++)
                {
                    Node n;
                    // A missing node key adds a null entry to the list instead of throwing.
                    Collections.Nodes.Collection.TryGetValue(q.NodeKeys[i], out n);
                    nodes.Add(n);
                }
                quad.SetGeometry(nodes, true);
                nodes = null;

                q.SetDiagonalQuad();
                q.Status = new QuadState(q.Key);
            }
            foreach (Vertex v in Collections.Vertices.Collection.Values)
            {
                Vertex vertex = v;
                nodes = new List<Node>();
                for (int i = 0; i < 3; i++)
                {
                    Node n;
                    Collections.Nodes.Collection.TryGetValue(v.NodeKeys[i], out n);
                    nodes.Add(n);
                }
                vertex.SetGeometry(null, true, true);
                nodes = null;
                v.Status = new VertexState(v.Key);
            }

            foreach (Solid sl in Collections.Solids.Collection.Values)
            {
                ModelManagement.ComputationalElementsOperations.SolidOperations.Init(Collections, sl, false);
                sl.Status = new SolidState(sl.Key);
            }
            foreach (Truss tr in Collections.Truss.Collection.Values)
            {
                nodes = new List<Node>();
                for (int i = 0; i < 2; i++)
                {
                    Node n;
                    Collections.Nodes.Collection.TryGetValue(tr.NodeKeys[i], out n);
                    nodes.Add(n);
                }
                tr.SetGeometry(true, false);
                nodes = null;
                tr.Status = new TrussState(tr.Key);
                tr.SetSpringTruss();
            }

            Collections.FrameSections.Clear();
            foreach (Frame f in Collections.Frames.Collection.Values)
            {
                Frame FrameLocal = f;
                FrameLocal.Status = new FrameState(FrameLocal);
                int nodeKey1 = FrameLocal.NodeKeys[0];
                int nodeKey2 = FrameLocal.NodeKeys[1];
                // The frame length is the distance between its two end nodes and is set before
                // Init runs.
                FrameLocal.L = (Collections.Nodes.Get(nodeKey2).GetAs<Node>().Point - Collections.Nodes.Get(nodeKey1).GetAs<Node>().Point).Length();
                ModelManagement.ComputationalElementsOperations.FrameOperations.Init(Collections, FrameLocal);

            }
            nodes = null;
        }

        /// <summary>
        /// Modal analyses get no generated loads. For other types the handlers are attached only
        /// while the loads are generated, so their log and progress messages are passed on through
        /// this class.
        /// </summary>
        internal void PrepareModelForAnalysis(Collections Collections, Analysis An, int Combination, string PathSessionDir)
        {
            if (An.AnalysisTypeEnum != TypeAnalysisEnum.Modal)
            {
                ModelLoadOperations.LogAnalysisEvent += new ModelLoadOperations.LogAnalysisEventHandler(ModelLoadOperations_LogAnalysisEvent);
                ModelLoadOperations.ProgressAnalysisEvent += new ModelLoadOperations.ProgressAnalysisEventHandler(ModelLoadOperations_ProgressAnalysisEvent);

                ModelLoadOperations.GenerateLoadsForPushOverAnalysis(Collections, An, Combination, false);
                    
                ModelLoadOperations.LogAnalysisEvent -= new ModelLoadOperations.LogAnalysisEventHandler(ModelLoadOperations_LogAnalysisEvent);
                ModelLoadOperations.ProgressAnalysisEvent -= new ModelLoadOperations.ProgressAnalysisEventHandler(ModelLoadOperations_ProgressAnalysisEvent);
            }
        }
        private void ModelLoadOperations_ProgressAnalysisEvent(double Val)
        {
            ProgressAnalysisEvent_RaiseEvent(Val);
        }

        private void ModelLoadOperations_LogAnalysisEvent(string Val)
        {
            LogAnalysisEvent_RaiseEvent(Val);
        }
        #endregion

    }
}
#endregion
