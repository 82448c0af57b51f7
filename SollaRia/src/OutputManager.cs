/*
 * Reads solver result files (".num") back into a structural model and derives element results from
 * them. LoadResultAnalyses walks the analyses queued for the solver and sets up element geometry
 * and fresh states through PreliminaryOperations. For each analysis state it then takes the last
 * step number from the result file and finally raises SavingRequestEvent. The public
 * ReadFileNumPartition loads one chosen step instead: it resets or prepares the model, parses node
 * displacements, velocities, accelerations and frame end forces from the base file and, for
 * partitioned analyses, from numbered files of child groups, and turns frame results into section
 * displacements, forces and shear resistances. Progress and log text leave through the class's own
 * events, which also relay events of helper classes subscribed only for the length of one call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using ModelLibrary;
using Objects;
using Objects.Analyses;
using Objects.ComputationalElements;
using Objects.ElementStates;
using Objects.Loads;
using Objects.Material;
using Objects.Section;
using Objects.Template;
using UtilityLibrary;
using Objects.Object;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using DBModelManager;
using EventLoggerAndDebug;

namespace SollaRia
{
    /// <summary>
    /// Keeps no model of its own: every read works on the Model passed in and writes into the
    /// Status objects of its nodes, frames and sections. The only instance state is the unit set
    /// used for export strings and the last progress value sent.
    /// </summary>
    public class OutputManager
    {
        #region EVENTI

        /// <summary>
        /// Handler type for EndTaskEvent, which is raised at the end of the public
        /// ReadFileNumPartition once the step's values and frame updates are in place.
        /// </summary>
        public delegate void EndTaskEventHandler();
        public event EndTaskEventHandler EndTaskEvent;

        /// <summary>
        /// Raises EndTaskEvent; with no subscriber the null check makes this a no-op.
        /// </summary>
        void EndTask()
        {
            if (EndTaskEvent != null)
                EndTaskEvent();
        }

        /// <summary>
        /// SavingRequestEvent carries true when LoadResultAnalyses processed at least one analysis
        /// state, even one whose file was missing.
        /// </summary>
        public delegate void SavingRequestEventHandler(bool AnalysesExecuted);
        public event SavingRequestEventHandler SavingRequestEvent;

        internal void SavingRequestEvent_RaiseEvent(bool AnalysesExecuted)
        {
            if (SavingRequestEvent != null)
                SavingRequestEvent(AnalysesExecuted);
        }

        /// <summary>
        /// Log lines from this class and from the helpers it relays are all delivered through this
        /// single event.
        /// </summary>
        public delegate void LogAnalysisEventHandler(string Val);
        public event LogAnalysisEventHandler LogAnalysisEvent;

        internal void LogAnalysisEvent_RaiseEvent(string Val)
        {
            if (LogAnalysisEvent != null)
                LogAnalysisEvent(Val);
        }

        /// <summary>
        /// Progress values are sent as whole numbers; duplicates are filtered by
        /// ProgressAnalysisEvent_RaiseEvent.
        /// </summary>
        public delegate void ProgressAnalysisEventHandler(double Val);
        public event ProgressAnalysisEventHandler ProgressAnalysisEvent;

        /// <summary>
        /// Last rounded progress value; it starts at 0, so a first call with 0 is not forwarded.
        /// </summary>
        double progressValPrevious;

        /// <summary>
        /// Rounds, then raises only when the rounded value changed: 12.2 then 12.4 both round to
        /// 12, so the second is dropped; 12.6 rounds to 13 and is sent. The previous value is
        /// stored even when no subscriber exists.
        /// </summary>
        internal void ProgressAnalysisEvent_RaiseEvent(double Val)
        {
            Val = Math.Round(Val);
            if (Val != progressValPrevious)
                if (ProgressAnalysisEvent != null)
                    ProgressAnalysisEvent(Val);
            progressValPrevious = Val;
        }

        #endregion

        /// <summary>
        /// Unit set in newtons, millimetres, seconds and radians, used only by the Conv* export
        /// helpers at the end of the class.
        /// </summary>
        UnitSet unit = UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.N_mm_s_rad);
        /// <summary>
        /// Selects how the leading number of a node or frame row is mapped to a model key: Old
        /// treats it as a Node key and takes that node's first connected NodeC, New treats it as a
        /// NodeC key, Corrected treats it as an index into _NodeCKeys or _FrameKeys.
        /// </summary>
        enum readingOptionEnum { New = 0, Old = 1, Corrected = 2 };

        /// <summary>
        /// Static, so one results directory is shared by every instance; with the default empty
        /// string Path.Combine returns the bare file name, which resolves against the current
        /// directory.
        /// </summary>
        public static string _resultsDirectory = "";

        #region Read Num Files

        /// <summary>
        /// Reads the outcome of every queued analysis state without loading element results: each
        /// state gets its step and state flag from ReadFileNum, and the values are mirrored into
        /// model.Collections.Analyses. Progress is reset and logged per state, and
        /// SavingRequestEvent is raised once at the end.
        /// </summary>
        public void LoadResultAnalyses(ref Model model, string PathSessionDir, string _UserFilePathAndName)
        {
            // Called before the element setup below, in the same order ReadFileNumPartition uses
            // when its indexes are empty.
            model.Collections.InitIndicizzazioneBradevia();

            SortedList<int, Analysis> allAnalyses = model.Collections.Analyses;

            // This list is consumed: each analysis is removed from it once its states are read, so
            // the outer loop ends when it is empty.
            SortedList<int, Analysis> analyses = model.Collections.GetAnalysisForSolver();

            // States queued for the solver; CombinationsToExeute picks from it those belonging to
            // the current analysis.
            List<AnalysisState> analysesToExecute = model.Collections.GetAnalysisStateForSolver();

            SortedList<int, LoadFunction> LoadFunctions = model.Collections.LoadFunctions;

            LogAnalysisEvent_RaiseEvent("Preliminary operations");
            PreliminaryOperations(model.Collections);

            // done stays false only if no analysis had a queued state.
            Analysis analysis; bool done = false;
            int statesRead = 0;
            int position = 0;
            int currentCount = 0;
            // Each visited analysis is removed while position keeps advancing, so one pass skips
            // the entry that shifts into the visited slot and later passes pick it up. With keys
            // 1,2,3 the first pass reads 1 and 3, the second pass reads 2, then the list is empty.
            while (analyses.Count > 0)
            {
                position = 0;
                // Stops if a whole pass left the count unchanged, which keeps the outer loop from
                // spinning when no analysis was removed.
                if (currentCount == analyses.Count)
                    break;
                else currentCount = analyses.Count;
                while (position < analyses.Count)
                {
                    // position is advanced here, before the removal at the end of this iteration.
                    analysis = analyses[analyses.Keys[position++]];

                    // An analysis with no queued state yields an empty list; it is still removed
                    // below.
                    IEnumerable<AnalysisState> analysisToExecute = CombinationsToExeute(analysesToExecute, analysis);

                    foreach (AnalysisState state in analysisToExecute)
                    {
                        int combination = state.Combination;

                        // Start time for the elapsed-time log line after the read.
                        DateTime timeAnalysisStart = System.DateTime.Now;
                        // The file name is the analysis name, with "_" and the combination from
                        // combination 2 on, plus ".num" inside the shared results directory, so
                        // two analyses with the same name would read the same file.
                        string filename = Path.Combine(_resultsDirectory, Helper.AnalysisFileName(analysis.Name, combination) + ".num");
                        LogAnalysisEvent_RaiseEvent(" ");
                        LogAnalysisEvent_RaiseEvent("#######################################################");
                        LogAnalysisEvent_RaiseEvent("Loading file .num, analysis: " + analysis.Name + " in: " + filename);
                        // Resets the progress bar for this state; if the last value sent was
                        // already 0 the event is not raised again.
                        ProgressAnalysisEvent_RaiseEvent(0);

                        // dbOutputManager events are forwarded to this class's events only while
                        // the file is read; the matching removals follow the call.
                        dbOutputManager.LogAnalysisEvent += new dbOutputManager.LogAnalysisEventHandler(dbOutputManager_LogAnalysisEvent);
                        dbOutputManager.ProgressAnalysisEvent += new dbOutputManager.ProgressAnalysisEventHandler(dbOutputManager_ProgressAnalysisEvent);

                        ReadFileNum(model, allAnalyses, analysis, combination, PathSessionDir, filename);
                        // Removing a newly built delegate works because delegates with the same
                        // target and method compare equal, so exactly the handler added above is
                        // detached.
                        dbOutputManager.LogAnalysisEvent -= new dbOutputManager.LogAnalysisEventHandler(dbOutputManager_LogAnalysisEvent);
                        dbOutputManager.ProgressAnalysisEvent -= new dbOutputManager.ProgressAnalysisEventHandler(dbOutputManager_ProgressAnalysisEvent);

                        statesRead++;

                        // allAnalyses refers to model.Collections.Analyses; Step and State written
                        // by ReadFileNum are copied onto the entry with the same key and
                        // combination there.
                        model.Collections.Analyses[analysis.Key].States[combination].State = analysis.States[combination].State;
                        model.Collections.Analyses[analysis.Key].States[combination].Step = analysis.States[combination].Step;

                        TimeSpan timeAnalysisDone = System.DateTime.Now.Subtract(timeAnalysisStart);
                        // TimeSpan.Minutes and Seconds are components, so a read lasting 1 h 2 min
                        // 3 s is logged as 2 min 3 sec.
                        LogAnalysisEvent_RaiseEvent("Analysis [" + analysis.Name + ", combination " + combination.ToString() + "] executed in " + timeAnalysisDone.Minutes.ToString() + " min " + timeAnalysisDone.Seconds.ToString() + " sec");

                        done = true;
                    }
                    // IndexOfValue gives the position in the sorted list; Keys at that position
                    // gives the key, which Remove needs.
                    int index = analyses.IndexOfValue(analysis);
                    index = analyses.Keys[index];
                    analyses.Remove(index);
                }
            }

            // Raised after all passes, with done telling listeners whether any state was handled.
            SavingRequestEvent_RaiseEvent(done);
        }

        /// <summary>
        /// Gives every computational element fresh geometry and a new, empty state object so
        /// results can be written into it: quads, vertices, solids, trusses in sequence, then
        /// frames in parallel after the shared FrameSections collection is emptied.
        /// </summary>
        internal void PreliminaryOperations(Collections Collections)
        {
            List<Node> nodes = new List<Node>();

            SortedList<int, Vector3> normalsNode = new SortedList<int, Vector3>();
            Vector3[] normals = new Vector3[4];
            double progress = 0;

            // Quad progress is sent as a percentage of quads done: with 3 quads the values are 33,
            // 66 and 100.
            if (Collections.Quads.Count > 0)
            {
                LogAnalysisEvent_RaiseEvent("Preliminary operations.. Quad");
                foreach (Quad c in Collections.Quads.Collection.Values)
                {
                    c.Init();
                    nodes = null;
                    c.SetDiagonalQuad();
                    c.Status = new QuadState(c.Key);
                    progress++;
                    ProgressAnalysisEvent_RaiseEvent((int)(progress / Collections.Quads.Count * 100));
                }
            }

            // Each vertex gets its geometry set and a new VertexState keyed by the vertex key.
            foreach (Vertex c in Collections.Vertices.Collection.Values)
            {
                nodes = new List<Node>();

                for (int i = 0; i < 3; i++)
                {
                    Node n;
                    // TryGetValue leaves n null when a node key is absent, and null is added to
                    // the list.
                    Collections.Nodes.Collection.TryGetValue(c.NodeKeys[i], out n);
                    nodes.Add(n);
                }
                c.SetGeometry(null);
                nodes = null;
                c.Status = new VertexState(c.Key);
            }

            // Solids are initialised through SolidOperations before their state is replaced.
            foreach (Solid c in Collections.Solids.Collection.Values)
            {
                ModelManagement.ComputationalElementsOperations.SolidOperations.Init(Collections, c);
                c.Status = new SolidState(c.Key);
            }

            // Trusses get geometry, a new TrussState and their spring setup, in that order.
            foreach (Truss c in Collections.Truss.Collection.Values)
            {
                nodes = new List<Node>();

                for (int i = 0; i < 2; i++)
                {
                    Node n;
                    Collections.Nodes.Collection.TryGetValue(c.NodeKeys[i], out n);
                    nodes.Add(n);
                }

                c.SetGeometry(true, false);
                nodes = null;
                c.Status = new TrussState(c.Key);
                c.SetSpringTruss();
            }

            // Emptied before frames rebuild their sections below, so sections from an earlier
            // setup do not stay behind.
            Collections.FrameSections.Clear();
            // Frames are processed in parallel; each iteration writes only to its own frame apart
            // from the section setup call.
            Parallel.ForEach(Collections.Frames.Collection.Values, (frame, loopstate) =>
            {
                Frame c = frame.GetAs<Frame>();
                c.Status = new FrameState(c, false);
                // Length is the distance between the frame's first two nodes: nodes at (0,0,0) and
                // (3,4,0) give L = 5. ReadingFrame1 divides by this value.
                c.L = (Collections.Nodes.Get(c.NodeKeys[1]).GetAs<Node>().Point - Collections.Nodes.Get(c.NodeKeys[0]).GetAs<Node>().Point).Length();
                ModelManagement.ComputationalElementsOperations.FrameOperations.InitFrameSectionsBradevia(Collections, c);
            });
            nodes = null;
        }

        /// <summary>
        /// Relays helper progress into this class's rounded, de-duplicated progress event.
        /// </summary>
        void dbOutputManager_ProgressAnalysisEvent(double val)
        {
            ProgressAnalysisEvent_RaiseEvent(val);
        }

        /// <summary>
        /// Relays helper log text to LogAnalysisEvent.
        /// </summary>
        void dbOutputManager_LogAnalysisEvent(string val)
        {
            LogAnalysisEvent_RaiseEvent(val);
        }

        /// <summary>
        /// Returns the queued states whose Key equals the analysis key; the Cast keeps each element
        /// as it is.
        /// </summary>
        private List<AnalysisState> CombinationsToExeute(List<AnalysisState> states, Analysis An)
        {
            return states.Cast<AnalysisState>().Where(x => x.Key == An.Key).ToList();
        }

        /// <summary>
        /// Scans a whole result file only to find the step number of its last "#io1" block, then
        /// marks the state as completed with that step. Element values are not read here.
        /// </summary>
        private void ReadFileNum(Model model, SortedList<int, Analysis> AllAnalyses, Analysis An, int Combination, string PathSessionDir, string filename)
        {
            // A missing file marks the state as not started with step 0 and returns without
            // throwing.
            if (!File.Exists(filename))
            {
                LogAnalysisEvent_RaiseEvent("Unable to find file in " + filename);
                LogAnalysisEvent_RaiseEvent("Analysis " + An.Name + " not executed!");
                An.States[Combination].Step = 0;
                An.States[Combination].State = AnalysisStateEnum.ExecutedNotStarted;
                return;
            }

            FileInfo fi = new FileInfo(filename);
            long flen = fi.Length;

            // Running count at two per character of each line, compared with the file length to
            // drive the progress value.
            float length = 0;
            FileNumEnum fnEnum = 0;
            string line;
            int i = 0;
            int stepRead = 0;
            LogAnalysisEvent_RaiseEvent("Reading file: " + Path.GetFileName(filename));
            ProgressAnalysisEvent_RaiseEvent(0);
            using (var readFileNum = new StreamReader(filename))
            {
                // Blank lines are skipped entirely here, so unlike the partition reader they do
                // not advance i.
                while ((line = readFileNum.ReadLine()) != null)
                {
                    length += line.Length * 2;
                    if (line.Length > 0)
                    {
                        // "#io1" opens the block holding the step number; any other line starting
                        // with '#' closes it by switching to none.
                        if (line == "#io1")
                        {
                            fnEnum = FileNumEnum.io1;
                            i = 0;
                        }
                        else
                            if (line.FirstOrDefault() == '#')
                            {
                                fnEnum = FileNumEnum.none;
                                i = 0;
                            }
                        // i is 0 on the header line, so i == 2 is the second non-blank line after
                        // "#io1".
                        if (fnEnum == FileNumEnum.io1 && i == 2)
                        {
                            // First space-separated token of that line: "  12 0.5" trims to "12
                            // 0.5" and gives 12. int.Parse throws on a token that is not an
                            // integer. A later "#io1" block overwrites the value, so the last
                            // block wins.
                            stepRead = int.Parse(line.Trim().Split(' ')[0]);

                        }
                        i++;
                        // Raised once per non-blank line.
                        ProgressAnalysisEvent_RaiseEvent(length / flen);
                    }
                }
            }

            // Written only after the whole file has been read.
            An.States[Combination].Step = stepRead;
            An.States[Combination].State = AnalysisStateEnum.ExecutedCompleted;

        }

        /// <summary>
        /// Loads one step of one analysis combination into the model. Step 0 only restores initial
        /// states; any other step prepares the model, reads the base file and any partition files,
        /// then recomputes section displacements for frames whose section template is named "CB"
        /// before raising EndTaskEvent.
        /// </summary>
        public void ReadFileNumPartition(Model model, int AnalysisKey, int Combination, string PathSessionDir, string filename, int step)
        {
            // Step 0 needs no file: every element state is reset to its initial values.
            if (step == 0)
                SetInitial(model.Collections);
            else
            {
                // The rows name nodes and frames by index, and frame forces need lengths and
                // sections: when LoadResultAnalyses has not built them (a model opened from its
                // file), they are built here once, as it builds them.
                if (model.Collections._NodeCKeys.Length == 0)
                {
                    model.Collections.InitIndicizzazioneBradevia();
                    PreliminaryOperations(model.Collections);
                }
                // Partition counter passed by reference through the recursive reader; 0 selects
                // the base file.
                int id = 0;
                var analyses = model.Collections.Analyses;
                var analysis = analyses[AnalysisKey];
                // Follows InitialAnalysisKey from the requested analysis back through its chain
                // until a key of 0 or less, building a list that starts with the requested
                // analysis.
                int key = analysis.InitialAnalysisKey;
                List<AnalysisReference> analysesRef = new List<AnalysisReference>();

                analysesRef.Add(new AnalysisReference(analysis.Key, Combination));

                while (key > 0)
                {
                    var An = analyses[key];
                    // An earlier analysis that lacks the requested combination contributes its
                    // first combination instead.
                    var combinationKey = An.States.ContainsKey(Combination) ? Combination : An.States.First().Key;
                    analysesRef.Add(new AnalysisReference(key, combinationKey));
                    key = An.InitialAnalysisKey;
                }

                // With no earlier analysis in the chain, the loads for this analysis and
                // combination are generated on the model before reading. A chain of exactly two
                // gets neither this step nor the log below.
                if (analysesRef.Count == 1)
                {
                    int Ankey = analysesRef[0].AnalysisKey;
                    int CombinationKey = analysesRef[0].CombinationKey;
                    var An = analyses[Ankey];
                    PrepareModelForAnalysis(model.Collections, An, CombinationKey, PathSessionDir);
                }
                else
                    if (analysesRef.Count > 2)
                    {
                        // Chains longer than two are reported with a critical log entry; reading
                        // still continues below.
                        Logger.Log("Unable to load analysis " + analysis.Name + " (" + Combination.ToString() + ") because restart from more than one analysis. ", DebugLevel.Critical);
                        Logger.Log("Restart sequence of the analysis: " + analysis.Name + " (" + Combination.ToString() + ")", DebugLevel.Standard);
                        int index = 1;
                        // Lists the chain from the oldest analysis to the requested one, numbered
                        // from 1.
                        for (int i = analysesRef.Count - 1; i >= 0; i--)
                        {
                            int Ankey = analysesRef[i].AnalysisKey;
                            int CombinationKey = analysesRef[i].CombinationKey;
                            var An = analyses[Ankey];
                            Logger.Log(index.ToString() + ") Analyses: " + An.Name + " (" + CombinationKey.ToString() + ")", DebugLevel.Standard);
                            index++;
                        }
                    }


                // Processed marks nodes whose translations were read in this pass; clearing it
                // first keeps flags from a previous load out of the restraint offset logic.
                foreach (var node in model.Collections.NodeC.Collection.Values)
                {
                    node.Status.Processed = false;
                }
                // Shared across the recursive calls by reference, so an offset found in the base
                // file is reused for the partition files.
                double[] Urestrained = null;
                // Starts at the analysis's main group; the recursion visits child groups when
                // partitioning is on.
                ReadFileNumPartition(ref id, model, analyses, analysis, Combination, PathSessionDir, filename, analysis.MainGroupKey, step, ref Urestrained);
            }


            foreach (var f in model.Collections.Frames.Collection.Values)
            {
                // Only frames whose section template is named "CB" are updated here; the template
                // is read through FrameSectionTemplateBase to get its name.
                if ((model.Collections.Templates[f.SectionTemplateKey] as FrameSectionTemplateBase).Name == "CB")
                {
                    var nodeC1 = model.Collections.NodeC.Get(f.NodeCKey1);
                    var nodeC2 = model.Collections.NodeC.Get(f.NodeCKey2);

                    // Node displacement arrays hold doubles; they are narrowed to float to build
                    // XNA vectors, translations from entries 0–2 and rotations from 3–5.
                    Vector3 U1u = new Vector3(Convert.ToSingle(nodeC1.Status.U[0]), Convert.ToSingle(nodeC1.Status.U[1]), Convert.ToSingle(nodeC1.Status.U[2]));
                    Vector3 U1r = new Vector3(Convert.ToSingle(nodeC1.Status.U[3]), Convert.ToSingle(nodeC1.Status.U[4]), Convert.ToSingle(nodeC1.Status.U[5]));

                    Vector3 U2u = new Vector3(Convert.ToSingle(nodeC2.Status.U[0]), Convert.ToSingle(nodeC2.Status.U[1]), Convert.ToSingle(nodeC2.Status.U[2]));
                    Vector3 U2r = new Vector3(Convert.ToSingle(nodeC2.Status.U[3]), Convert.ToSingle(nodeC2.Status.U[4]), Convert.ToSingle(nodeC2.Status.U[5]));

                    // Translations and rotations of both end nodes are rotated from global into
                    // the frame's local axes.
                    U1u = f.ReferenceSystem.GetVector3RotatedToLocalReferenceSystem(U1u);
                    U1r = f.ReferenceSystem.GetVector3RotatedToLocalReferenceSystem(U1r);
                    U2u = f.ReferenceSystem.GetVector3RotatedToLocalReferenceSystem(U2u);
                    U2r = f.ReferenceSystem.GetVector3RotatedToLocalReferenceSystem(U2r);

                    // The frame's 12-entry vector is ordered in plane pairs: local Y displacement
                    // with Z rotation for end 1 then end 2, local Z displacement with Y rotation
                    // for both ends, then both axial X displacements and both X rotations. ReadN
                    // and ReadNrot below expect this order.
                    f.Status.U[0] = U1u.Y;
                    f.Status.U[1] = U1r.Z;

                    f.Status.U[2] = U2u.Y;
                    f.Status.U[3] = U2r.Z;

                    f.Status.U[4] = U1u.Z;
                    f.Status.U[5] = U1r.Y;

                    f.Status.U[6] = U2u.Z;
                    f.Status.U[7] = U2r.Y;

                    f.Status.U[8] = U1u.X;
                    f.Status.U[9] = U2u.X;

                    f.Status.U[10] = U1r.X;
                    f.Status.U[11] = U2r.X;    

                    // Sections are created on demand when the frame has none yet.
                    if (f.SectionKeys == null)
                        ModelManagement.ComputationalElementsOperations.FrameOperations.Init(model.Collections, f);
                    
                    for (int sectionIndex = 0; sectionIndex < f.NSections; sectionIndex++)
                    {
                        var fs = model.Collections.FrameSections.Get(f.SectionKeys[sectionIndex]) as FrameSection;
                        // Shape functions must be computed for this section before ReadN and
                        // ReadNrot are used.
                        f.ComputeShapeFunctions(fs);

                        for (int i = 0; i < 3; i++)
                        {
                            fs.Status.DisplacementsSx[i] = 0;
                            fs.Status.RotationsSx[i] = 0;
                            for (int j = 0; j < 12; j++)
                            {
                                // Each section value is the dot product of a shape-function row
                                // with the 12 frame end displacements.
                                fs.Status.DisplacementsSx[i] += fs.ReadN(i, j) * f.Status.U[j];
                                fs.Status.RotationsSx[i] += fs.ReadNrot(i, j) * f.Status.U[j];
                            }
                        }
                    }
                }
            }
            // Raised for both step 0 and later steps, after all frames are processed.
            EndTask();
        }

        /// <summary>
        /// Parses one result file for one group and, when partition modeling is on, recurses into
        /// each child group with the next file number. Only rows inside a step block whose number
        /// matches step are applied; everything else is skipped.
        /// </summary>
        private void ReadFileNumPartition(ref int id, Model model, SortedList<int, Analysis> AllAnalyses, Analysis An, int Combination, string PathSessionDir, string filename, int GroupKey, int step, ref double[] Urestrained)
        {
            // Fixed to Corrected, so row numbers are looked up through _NodeCKeys and _FrameKeys.
            readingOptionEnum optionToRead = readingOptionEnum.Corrected;
            // Side effect: the group's element count is stored in N.
            GroupObjects Group = model.Collections.Templates[GroupKey] as GroupObjects;
            Group.N = Group.ElementKeys.Count;

            // The base file is "Name.num" ("Name_2.num" for combination 2); later partitions are
            // "Name#001.num", "Name#002.num" and so on, with three digits and a leading zero.
            string filename1 = Path.Combine(_resultsDirectory, Helper.AnalysisFileName(An.Name, Combination));
            // id 1 gives "Name#001.num"; id 0 gives "Name.num".
            if (id > 0)
                filename1 += "#" + id.ToString("000") + ".num";
            else
                filename1 += ".num";

            FileNumEnum fnEnum = 0;
            int i = 0;
            string line;
            string[] lineSplitted;
            int lineCount = 0;
            LogAnalysisEvent_RaiseEvent("Reading file: " + Path.GetFileName(filename1));
            ProgressAnalysisEvent_RaiseEvent(0);
            // Gates all data rows: set per "#io1" block by comparing its step number with the
            // requested step, and kept until the next such block.
            bool ok = false;

            // The StreamReader constructor throws if this file does not exist; ReadFileNum checks
            // first, this method does not.
            using (var readFileNum = new StreamReader(filename1))
            {
                while ((line = readFileNum.ReadLine()) != null)
                {
                    if (line.Length > 0)
                    {

                        // Each recognised header switches the current section and resets the row
                        // counter; data rows are read only from i = 3 on, after the header and two
                        // further lines.
                        if (line == "#io1")
                        {
                            fnEnum = FileNumEnum.io1;
                            i = 0;
                        }
                        else if (line == "#in1")
                        {
                            fnEnum = FileNumEnum.in1;
                            i = 0;
                        }
                        else if (line == "#in2")
                        {
                            fnEnum = FileNumEnum.in2;
                            i = 0;
                        }
                        else if (line == "#in3")
                        {
                            fnEnum = FileNumEnum.in3;
                            i = 0;

                            // Reaching "#in3" inside a matching step means this step's "#in2"
                            // translations have been read, so the restraint offset can be found
                            // and removed now.
                            if (ok)
                            {
                                // Looks for an offset only when none is known or all three
                                // components are equal; the first restraint whose NodeC was
                                // processed in this pass supplies its three translations.
                                if (Urestrained == null || Urestrained.Max() - Urestrained.Min() == 0)
                                    foreach (Restraint r in model.Collections.Restraints.Collection.Values)
                                    {
                                        var nodec = model.Collections.NodeC.Get(r.NodeCKey1).GetAs<NodeC>();
                                        if (nodec.Status.Processed)
                                        {
                                            Urestrained = new double[3];
                                            for (int j = 0; j < 3; j++)
                                            {
                                                Urestrained[j] = nodec.Status.U[j];
                                            }
                                            // Only one restraint is used.
                                            break;
                                        }
                                    }
                                // Subtracts the offset from every node read in this pass, so that
                                // restraint node ends at (0,0,0): with an offset of (0.2, 0.2,
                                // 0.05) a node at (1.2, 0.4, 0.05) becomes (1.0, 0.2, 0). An
                                // offset with equal components is not subtracted.
                                if (Urestrained != null && Urestrained.Max() - Urestrained.Min() != 0)
                                    foreach (var nodec in model.Collections.NodeC.Collection.Values)
                                    {
                                        if (nodec.Status.Processed)
                                        {
                                            // Clearing the flag makes each node's translations
                                            // shifted only once, even when later partitions or
                                            // blocks trigger this again.
                                            nodec.Status.Processed = false;
                                            for (int j = 0; j < 3; j++)
                                            {
                                                nodec.Status.U[j] -= Urestrained[j];
                                            }
                                        }
                                    }
                            }

                        }
                        else if (line == "#in4")
                        {
                            fnEnum = FileNumEnum.in4;
                            i = 0;
                        }
                        else if (line == "#ie31")
                        {
                            fnEnum = FileNumEnum.ie31;
                            i = 0;
                        }
                        else if (line == "#ie31d1")
                        {
                            fnEnum = FileNumEnum.ie31d1;
                            i = 0;
                        }
                        else if (line == "#ie31d2")
                        {
                            fnEnum = FileNumEnum.ie31d2;
                            i = 0;
                        }
                        else if (line == "#ie50d1")
                        {
                            fnEnum = FileNumEnum.ie50d1;
                            i = 0;
                        }
                        else  if (line == "#ie51")
                        {
                            fnEnum = FileNumEnum.ie51;
                            i = 0;
                        }

                        // i is 0 only on a header line; headers themselves carry no data.
                        if (i > 0)
                        {
                            // The second line after "#io1" carries the step number as its first
                            // token.
                            if (fnEnum == FileNumEnum.io1 && i == 2)
                            {
                                lineSplitted = GetArray(line);
                                if (int.Parse(lineSplitted[0]) == step)
                                    ok = true;
                                else ok = false;
                            }
                            // Rows of any section are applied only while the current step block
                            // matches.
                            if (ok)
                            {
                                switch (fnEnum)
                                {
                                    // "#in1" rows are recognised but not stored.
                                    case FileNumEnum.in1:
                                        break;
                                    case FileNumEnum.in2:
                                        switch (optionToRead)
                                        {
                                            // Old layout: the row names a Node; its first
                                            // connected NodeC receives the values, and rows for
                                            // unknown nodes or nodes with no NodeC are skipped.
                                            case readingOptionEnum.Old:
                                                if (i > 2)
                                                {
                                                    lineSplitted = GetArray(line);
                                                    int nodeKey;
                                                    if (!int.TryParse(lineSplitted[0], out nodeKey) || !model.Collections.Nodes.ContainsKey(nodeKey))
                                                        break;
                                                    var Node = model.Collections.Nodes.Get(nodeKey).GetAs<Node>();
                                                    if (Node.NodecConnected.Count() <= 0)
                                                        break;
                                                    int idNodeC = Node.NodecConnected.FirstOrDefault();
                                                    if (!model.Collections.NodeC.ContainsKey(idNodeC))
                                                    {
                                                        break;
                                                    }

                                                    var NodeC = model.Collections.NodeC.Get(idNodeC).GetAs<NodeC>();
                                                    for (int k = 0; k < 3; k++)
                                                    {
                                                        // Translations go through GetLen, which divides by
                                                        // 10.
                                                        NodeC.Status.U[k] = GetLen(lineSplitted[k + 1]);
                                                    }
                                                    for (int k = 3; k < 6; k++)
                                                    {
                                                        // Rotations are taken as read.
                                                        NodeC.Status.U[k] = GetRotation(lineSplitted[k + 1]);
                                                    }

                                                    // Marks the node for the restraint offset step at
                                                    // the next "#in3" header.
                                                    NodeC.Status.Processed = true;

                                                }
                                                break;
                                            // New layout: the row number is itself the NodeC key.
                                            case readingOptionEnum.New:
                                                if (i > 2)
                                                {
                                                    lineSplitted = GetArray(line);
                                                    int idNodeC;
                                                    if (!int.TryParse(lineSplitted[0], out idNodeC))
                                                        break;

                                                    if (!model.Collections.NodeC.ContainsKey(idNodeC))
                                                    {
                                                        break;
                                                    }

                                                    var NodeC = model.Collections.NodeC.Get(idNodeC).GetAs<NodeC>();
                                                    for (int k = 0; k < 3; k++)
                                                    {
                                                        NodeC.Status.U[k] = GetLen(lineSplitted[k + 1]);
                                                    }
                                                    for (int k = 3; k < 6; k++)
                                                    {
                                                        NodeC.Status.U[k] = GetRotation(lineSplitted[k + 1]);
                                                    }
                                                    NodeC.Status.Processed = true;

                                                }
                                                break;
                                            // Corrected layout: the row number is an index into
                                            // _NodeCKeys, which gives the NodeC key; a row whose
                                            // number does not parse is skipped.
                                            case readingOptionEnum.Corrected:
                                                if (i > 2)
                                                {
                                                    lineSplitted = GetArray(line);
                                                    int idNodeC;
                                                    if (!int.TryParse(lineSplitted[0], out idNodeC))
                                                        break;
                                                    // Example: a row "3 125 -.4 0 0 0 0" reads index 3,
                                                    // looks up _NodeCKeys[3], stores 12.5 and -0.04 as
                                                    // translations and the zeros as rotations.
                                                    idNodeC = model.Collections._NodeCKeys[idNodeC];
                                                    if (!model.Collections.NodeC.ContainsKey(idNodeC))
                                                    {
                                                        break;
                                                    }

                                                    var NodeC = model.Collections.NodeC.Get(idNodeC).GetAs<NodeC>();
                                                    for (int k = 0; k < 3; k++)
                                                    {
                                                        NodeC.Status.U[k] = GetLen(lineSplitted[k + 1]);
                                                    }
                                                    for (int k = 3; k < 6; k++)
                                                    {
                                                        NodeC.Status.U[k] = GetRotation(lineSplitted[k + 1]);
                                                    }
                                                    NodeC.Status.Processed = true;

                                                }

                                                break;
                                        }
                                        break;
                                    // "#in3" rows hold six velocity components per node, each
                                    // divided by 10 through GetVelocity.
                                    case FileNumEnum.in3:
                                        switch (optionToRead)
                                        {
                                            case readingOptionEnum.Old:
                                                if (i > 2)
                                                {
                                                    lineSplitted = GetArray(line);                                                    
                                                    int nodeKey;
                                                    if (!int.TryParse(lineSplitted[0], out nodeKey) || !model.Collections.Nodes.ContainsKey(nodeKey))
                                                        break;
                                                    var Node = model.Collections.Nodes.Get(nodeKey).GetAs<Node>();
                                                    if (Node.NodecConnected.Count() <= 0)
                                                        break;
                                                    int idNodeC = Node.NodecConnected.FirstOrDefault();
                                                    if (!model.Collections.NodeC.ContainsKey(idNodeC))
                                                    {
                                                        break;
                                                    }

                                                    var NodeC = model.Collections.NodeC.Get(idNodeC).GetAs<NodeC>();

                                                    // The velocity array is created on first use, so
                                                    // nodes never read keep a null V.
                                                    if (NodeC.Status.V == null)
                                                        NodeC.Status.V = new double[6];

                                                    for (int k = 0; k < 6; k++)
                                                    {
                                                        NodeC.Status.V[k] = GetVelocity(lineSplitted[k + 1]);
                                                    }
                                                }
                                                break;
                                            case readingOptionEnum.New:
                                                if (i > 2)
                                                {
                                                    lineSplitted = GetArray(line);
                                                    int idNodeC;
                                                    if (!int.TryParse(lineSplitted[0], out idNodeC))
                                                        break;
                                                    if (!model.Collections.NodeC.ContainsKey(idNodeC))
                                                    {
                                                        break;
                                                    }

                                                    var NodeC = model.Collections.NodeC.Get(idNodeC).GetAs<NodeC>();
                                                    if (NodeC.Status.V == null)
                                                        NodeC.Status.V = new double[6];
                                                    for (int k = 0; k < 6; k++)
                                                    {
                                                        NodeC.Status.V[k] = GetVelocity(lineSplitted[k + 1]);
                                                    }
                                                }
                                                break;
                                            case readingOptionEnum.Corrected:
                                                if (i > 2)
                                                {
                                                    lineSplitted = GetArray(line);
                                                    int idNodeC;
                                                    if (!int.TryParse(lineSplitted[0], out idNodeC))
                                                        break;
                                                    idNodeC = model.Collections._NodeCKeys[idNodeC];
                                                    if (!model.Collections.NodeC.ContainsKey(idNodeC))
                                                    {
                                                        break;
                                                    }

                                                    var NodeC = model.Collections.NodeC.Get(idNodeC).GetAs<NodeC>();
                                                    if (NodeC.Status.V == null)
                                                        NodeC.Status.V = new double[6];
                                                    for (int k = 0; k < 6; k++)
                                                    {
                                                        NodeC.Status.V[k] = GetVelocity(lineSplitted[k + 1]);
                                                    }
                                                }
                                                break;
                                        }
                                        break;
                                    // "#in4" rows hold six acceleration components, each divided
                                    // by 10 through GetAcceleration, with the array created on
                                    // first use.
                                    case FileNumEnum.in4:
                                        switch (optionToRead)
                                        {
                                            case readingOptionEnum.Old:
                                                if (i > 2)
                                                {
                                                    lineSplitted = GetArray(line);
                                                    int nodeKey;
                                                    if (!int.TryParse(lineSplitted[0], out nodeKey) || !model.Collections.Nodes.ContainsKey(nodeKey))
                                                        break;
                                                    var Node = model.Collections.Nodes.Get(nodeKey).GetAs<Node>();
                                                    if (Node.NodecConnected.Count() <= 0)
                                                        break;
                                                    int idNodeC = Node.NodecConnected.FirstOrDefault();
                                                    if (!model.Collections.NodeC.ContainsKey(idNodeC))
                                                    {
                                                        break;
                                                    }

                                                    var NodeC = model.Collections.NodeC.Get(idNodeC).GetAs<NodeC>();

                                                    if (NodeC.Status.A == null)
                                                        NodeC.Status.A = new double[6];

                                                    for (int k = 0; k < 6; k++)
                                                    {
                                                        NodeC.Status.A[k] = GetAcceleration(lineSplitted[k + 1]);
                                                    }
                                                }
                                                break;
                                            case readingOptionEnum.New:
                                                if (i > 2)
                                                {
                                                    lineSplitted = GetArray(line);
                                                    int idNodeC;
                                                    if (!int.TryParse(lineSplitted[0], out idNodeC))
                                                        break;
                                                    if (!model.Collections.NodeC.ContainsKey(idNodeC))
                                                    {
                                                        break;
                                                    }

                                                    var NodeC = model.Collections.NodeC.Get(idNodeC).GetAs<NodeC>();
                                                    if (NodeC.Status.A == null)
                                                        NodeC.Status.A = new double[6];

                                                    for (int k = 0; k < 6; k++)
                                                    {
                                                        NodeC.Status.A[k] = GetAcceleration(lineSplitted[k + 1]);
                                                    }
                                                }
                                                break;
                                            case readingOptionEnum.Corrected:
                                                if (i > 2)
                                                {
                                                    lineSplitted = GetArray(line);
                                                    int idNodeC;
                                                    if (!int.TryParse(lineSplitted[0], out idNodeC))
                                                        break;
                                                    idNodeC = model.Collections._NodeCKeys[idNodeC];
                                                    if (!model.Collections.NodeC.ContainsKey(idNodeC))
                                                    {
                                                        break;
                                                    }

                                                    var NodeC = model.Collections.NodeC.Get(idNodeC).GetAs<NodeC>();
                                                    if (NodeC.Status.A == null)
                                                        NodeC.Status.A = new double[6];
                                                    for (int k = 0; k < 6; k++)
                                                    {
                                                        NodeC.Status.A[k] = GetAcceleration(lineSplitted[k + 1]);
                                                    }
                                                }
                                                break;
                                        }
                                        break;
                                    // "#ie31" rows carry frame end moments and forces, handed to
                                    // ReadingFrame1.
                                    case FileNumEnum.ie31:
                                        switch (optionToRead)
                                        {
                                            case readingOptionEnum.New:
                                                if (i > 2)
                                                {
                                                    lineSplitted = GetArray(line);

                                                    // The frame number follows a one-character prefix,
                                                    // which is dropped before parsing.
                                                    var frameString = lineSplitted[0].Remove(0, 1);
                                                    int _frameKey;
                                                    if (optionToRead != readingOptionEnum.Corrected)
                                                    {
                                                        if (!int.TryParse(frameString, out _frameKey))
                                                            break;
                                                        ReadingFrame1(model, _frameKey, lineSplitted);                                                        
                                                    }
                                                }
                                                break;
                                            case readingOptionEnum.Old:
                                                if (i > 2)
                                                {
                                                    lineSplitted = GetArray(line);

                                                    var frameString = lineSplitted[0].Remove(0, 1);
                                                    int _frameKey;
                                                    if (optionToRead != readingOptionEnum.Corrected)
                                                    {
                                                        if (!int.TryParse(frameString, out _frameKey))
                                                            break;
                                                        ReadingFrame1(model, _frameKey, lineSplitted);
                                                    }
                                                }
                                                break;
                                            // Example: a first token "x12" gives 12, and
                                            // _FrameKeys[12] gives the frame key.
                                            case readingOptionEnum.Corrected:
                                                if (i > 2)
                                                {
                                                    lineSplitted = GetArray(line);

                                                    var frameString = lineSplitted[0].Remove(0, 1);
                                                    int _frameKey;
                                                    if (optionToRead == readingOptionEnum.Corrected)
                                                    {
                                                        if (!int.TryParse(frameString, out _frameKey))
                                                            break;
                                                        _frameKey = model.Collections._FrameKeys[_frameKey];
                                                        ReadingFrame1(model, _frameKey, lineSplitted);
                                                    }
                                                }
                                                break;
                                        }
                                        break;
                                    // "#ie31d1" rows carry frame local rotations, handed to
                                    // ReadingFrame2 after the same prefix removal and key lookup.
                                    case FileNumEnum.ie31d1:
                                        if (i > 2)
                                        {
                                            lineSplitted = GetArray(line);

                                            var frameString = lineSplitted[0].Remove(0, 1);
                                            int _frameKey;
                                            if (optionToRead != readingOptionEnum.Corrected)
                                            {
                                                if (int.TryParse(frameString, out _frameKey))
                                                    ReadingFrame2(model, _frameKey, lineSplitted);

                                            }
                                            else if (optionToRead == readingOptionEnum.Corrected)
                                            {
                                                if (int.TryParse(frameString, out _frameKey))
                                                {
                                                    _frameKey = model.Collections._FrameKeys[_frameKey];
                                                    ReadingFrame2(model, _frameKey, lineSplitted);
                                                }
                                            }
                                        }
                                        break;
                                    // These sections are recognised so that their rows do not fall
                                    // into a previous section, but nothing is read from them.
                                    case FileNumEnum.ie31d2:
                                        break;
                                    case FileNumEnum.ie50d1:
                                        break;
                                    case FileNumEnum.ie51:
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                    // i and lineCount also advance on blank lines, so blank lines count toward
                    // the row offsets.
                    i++;
                    lineCount++;
                }
            }

            // Incremented after each file, so file numbers follow a depth-first order of the group
            // tree: the main group is 0, its first child 1, that child's own children next, and so
            // on.
            id++;
            // Without partition modeling only the base file is read.
            if (An.UsePartitionModeling)
            {
                foreach (var c in Group.ChildrenKeys)
                {
                    var child = model.Collections.Templates[c.Key];
                    // The same id, offset and step pass to every child call, so numbering and
                    // offset continue across the whole tree.
                    ReadFileNumPartition(ref id, model, AllAnalyses, An, Combination, PathSessionDir, filename, c.Key, step, ref Urestrained);
                }
            }

        }

        /// <summary>
        /// Copies six local rotation values of one frame from tokens 1–6: the first four through
        /// GetRotation, the last two through GetPure, neither rescaled. Rows for frame keys not in
        /// the model are ignored.
        /// </summary>
        private void ReadingFrame2(Model model, int _frameKey, string[] lineSplitted)
        {
            if (model.Collections.Frames.ContainsKey(_frameKey))
            {
                var f = model.Collections.Frames.Get(_frameKey).GetAs<Frame>();

                f.Status.LocalRotations[0] = +GetRotation(lineSplitted[1]);
                f.Status.LocalRotations[1] = +GetRotation(lineSplitted[2]);
                f.Status.LocalRotations[2] = +GetRotation(lineSplitted[3]);
                f.Status.LocalRotations[3] = +GetRotation(lineSplitted[4]);
                f.Status.LocalRotations[4] = +GetPure(lineSplitted[5]);
                f.Status.LocalRotations[5] = +GetPure(lineSplitted[6]);
            }
        }

        /// <summary>
        /// Fills the frame's 12 end forces from one row, then recomputes local end displacements
        /// and, for each section, displacements, deformations, internal forces and shear
        /// resistances in both local directions. Nodes must already hold this step's displacements,
        /// which holds because node sections come before frame sections in the file.
        /// </summary>
        private void ReadingFrame1(Model model, int _frameKey, string[] lineSplitted)
        {
            if (model.Collections.Frames.ContainsKey(_frameKey))
            {
                var f = model.Collections.Frames.Get(_frameKey).GetAs<Frame>();

                // Tokens 1 and 3 are the two end moments of one bending plane, divided by 10000
                // through GetMoment.
                f.Status.F[1] = GetMoment(lineSplitted[1]);
                f.Status.F[3] = GetMoment(lineSplitted[3]);
                // End shears follow from moment equilibrium: moments 20 and 10 on a frame of
                // length 5 give F[2] = -6 and F[0] = +6.
                f.Status.F[2] = -(f.Status.F[1] + f.Status.F[3]) / f.L;
                f.Status.F[0] = +(f.Status.F[1] + f.Status.F[3]) / f.L;

                // Tokens 2 and 4 are the end moments of the other plane, with shears derived the
                // same way.
                f.Status.F[5] = GetMoment(lineSplitted[2]);
                f.Status.F[7] = GetMoment(lineSplitted[4]);
                f.Status.F[4] = -(f.Status.F[5] + f.Status.F[7]) / f.L;
                f.Status.F[6] = +(f.Status.F[5] + f.Status.F[7]) / f.L;

                // Token 5 is one axial force, stored with opposite signs at the two ends.
                f.Status.F[8] = -GetForce(lineSplitted[5]);
                f.Status.F[9] = +GetForce(lineSplitted[5]);
                // Token 6 is the torsional moment, again opposite at the two ends.
                f.Status.F[10] = GetMoment(lineSplitted[6]);
                f.Status.F[11] = -f.Status.F[10];

                // End nodes come from the frame's NodeC keys, whose displacements were read
                // earlier in this step.
                var nodeC1 = model.Collections.NodeC.Get(f.NodeCKey1);
                var nodeC2 = model.Collections.NodeC.Get(f.NodeCKey2);

                Vector3 U1u = new Vector3(Convert.ToSingle(nodeC1.Status.U[0]), Convert.ToSingle(nodeC1.Status.U[1]), Convert.ToSingle(nodeC1.Status.U[2]));
                Vector3 U1r = new Vector3(Convert.ToSingle(nodeC1.Status.U[3]), Convert.ToSingle(nodeC1.Status.U[4]), Convert.ToSingle(nodeC1.Status.U[5]));

                Vector3 U2u = new Vector3(Convert.ToSingle(nodeC2.Status.U[0]), Convert.ToSingle(nodeC2.Status.U[1]), Convert.ToSingle(nodeC2.Status.U[2]));
                Vector3 U2r = new Vector3(Convert.ToSingle(nodeC2.Status.U[3]), Convert.ToSingle(nodeC2.Status.U[4]), Convert.ToSingle(nodeC2.Status.U[5]));

                U1u = f.ReferenceSystem.GetVector3RotatedToLocalReferenceSystem(U1u);
                U1r = f.ReferenceSystem.GetVector3RotatedToLocalReferenceSystem(U1r);
                U2u = f.ReferenceSystem.GetVector3RotatedToLocalReferenceSystem(U2u);
                U2r = f.ReferenceSystem.GetVector3RotatedToLocalReferenceSystem(U2r);

                // Same plane-paired order as in the public ReadFileNumPartition, so ReadN,
                // ReadNrot and ReadB line up with it.
                f.Status.U[0] = U1u.Y;
                f.Status.U[1] = U1r.Z;

                f.Status.U[2] = U2u.Y;
                f.Status.U[3] = U2r.Z;

                f.Status.U[4] = U1u.Z;
                f.Status.U[5] = U1r.Y;

                f.Status.U[6] = U2u.Z;
                f.Status.U[7] = U2r.Y;

                f.Status.U[8] = U1u.X;
                f.Status.U[9] = U2u.X;

                f.Status.U[10] = U1r.X;
                f.Status.U[11] = U2r.X;

                // Sections are created on demand before they are looped over.
                if (f.SectionKeys == null)
                    ModelManagement.ComputationalElementsOperations.FrameOperations.Init(model.Collections, f);
                // Sections are visited in SectionKeys order up to NSections.
                for (int is1m1 = 0; is1m1 < f.NSections; is1m1++)
                {
                    var fs = model.Collections.FrameSections.Get(f.SectionKeys[is1m1]) as FrameSection;
                    f.ComputeShapeFunctions(fs);

                    for (int i = 0; i < 3; i++)
                    {
                        fs.Status.DisplacementsSx[i] = 0;
                        fs.Status.RotationsSx[i] = 0;
                        for (int j = 0; j < 12; j++)
                        {
                            fs.Status.DisplacementsSx[i] += fs.ReadN(i, j) * f.Status.U[j];
                            fs.Status.RotationsSx[i] += fs.ReadNrot(i, j) * f.Status.U[j];
                        }
                    }

                    // Four generalized deformations per section from the B matrix and the 12 end
                    // displacements; Forces is zeroed here and refilled below.
                    for (int i = 0; i < 4; i++)
                    {
                        fs.Status.Deformations[i] = 0;
                        fs.Status.Forces[i] = 0;
                        for (int j = 0; j < 12; j++)
                        {
                            fs.Status.Deformations[i] += fs.ReadB(i, j) * f.Status.U[j];
                        }
                    }
                    // Distributed loads are zeroed, so the terms with Qx1, Qy1, Qz1 and Qt1 below
                    // add nothing and the section forces vary at most linearly with the abscissa.
                    f.Qx1 = 0;
                    f.Qy1 = 0;
                    f.Qz1 = 0;
                    f.Qt1 = 0;

                    // Section forces come from the frame's end-1 values F1x, M1y, M1z, M1x, F1y
                    // and F1z carried along the section abscissa.
                    fs.Status.Forces[0] = -f.F1x - f.Qx1 * fs.Abscissa;
                    fs.Status.Forces[1] = +f.M1y + f.F1z * fs.Abscissa + f.Qz1 * fs.Abscissa * fs.Abscissa / 2;
                    fs.Status.Forces[2] = +f.M1z - f.F1y * fs.Abscissa - f.Qy1 * fs.Abscissa * fs.Abscissa / 2;
                    fs.Status.Forces[3] = +f.M1x + f.Qt1 * fs.Abscissa;
                    fs.Status.Forces[4] = +f.F1y + f.Qy1 * fs.Abscissa;
                    fs.Status.Forces[5] = +f.F1z + f.Qz1 * fs.Abscissa;

                    // Shear resistance for each local bending direction, computed with the "NTC"
                    // branch of ComputeVrd.
                    fs.Status.Vrd[0] = ComputeVrd(model, f, fs, DirectionEnum.YLocal, "NTC");
                    fs.Status.Vrd[1] = ComputeVrd(model, f, fs, DirectionEnum.ZLocal, "NTC");
                }

            }

        }

        /// <summary>
        /// Builds the file name for partition id: id 0 returns filename unchanged, id 2 with
        /// "C:\\r\\A.num" gives "C:\\r\\A#002.num", joined with a backslash. Like the reader, it
        /// stores the group's element count in N.
        /// </summary>
        public string GetFileName(ref int id, Model model, SortedList<int, Analysis> AllAnalyses, Analysis An, int Combination, string PathSessionDir, string filename, int GroupKey, int step)
        {
            GroupObjects Group = model.Collections.Templates[GroupKey] as GroupObjects;
            Group.N = Group.ElementKeys.Count;

            string filename1;
            if (id > 0)
                filename1 = Path.GetDirectoryName(filename) + "\\" + Path.GetFileNameWithoutExtension(filename) + "#" + id.ToString("000") + ".num";
            else
                filename1 = filename;
            return filename1;
        }

        /// <summary>
        /// Returns the shear resistance of a frame section in one local direction, divided by 1000
        /// at the end. Section dimensions, covers and stirrup areas come from the rectangular
        /// section template, with lengths multiplied by 10 and areas by 100, the square of the
        /// length factor.
        /// </summary>
        public float ComputeVrd(Model model, Frame f, FrameSection fs, DirectionEnum dir, string Code)
        {
            float returnValue = 0;
            //<taglio resistente si calcola a seconda del codice e della classe duttilità>    
            RectangularSectionTemplate RectangSectionTemplate; ConcreteMaterial concreteCore; ConcreteMaterial concreteUnconfined; SteelMaterial steel;
            // Section template and its three materials, looked up by key; the frame's template is
            // expected to be rectangular.
            GetInfoSection(model, f, out RectangSectionTemplate, out concreteCore, out concreteUnconfined, out steel);

            float b = 0, h = 0, Csup = 0, Asw = 0;

            bool isLBeam = RectangSectionTemplate.Name == "L_a_30x50";

            // YLocal uses B as width, H as depth, top cover and vertical stirrups; ZLocal swaps B
            // and H and uses side cover and horizontal stirrups.
            switch (dir)
            {
                case DirectionEnum.YLocal:
	                    b = 10 * RectangSectionTemplate.B;
                    h = 10 * RectangSectionTemplate.H;
                                        Csup = 10 * RectangSectionTemplate.Csup;
                    Asw = 100*Convert.ToSingle(RectangSectionTemplate.AswVert());
                    break;
                case DirectionEnum.ZLocal:
                    b = 10 * RectangSectionTemplate.H;
                    h = 10 * RectangSectionTemplate.B;
                    Csup = 10 * RectangSectionTemplate.Clat;
                    Asw = 100 * Convert.ToSingle(RectangSectionTemplate.AswHor());
                    break;
            }

            // A template named "GroundBeam" gets 1e9 before the final division, so 1e6 is
            // returned.
            if (RectangSectionTemplate.Name == "GroundBeam")
                returnValue = 1e9F;
            else
                if (RectangSectionTemplate.Name == "EBF" || (RectangSectionTemplate.Name == "SL"))
                {
                    // Fixed-profile branch: A_vb = 5381 - 2·160·11.5 + (7.5 + 2·15)·11.5 =
                    // 2132.25, and 2132.25·275/√3/1.05 ≈ 322419, which returns about 322.4 after
                    // the division by 1000.
                    float A_gross = 5381;
                    float b_flange = 160;
                    float t_flange = 11.5F;
                    float t_web = 7.5F;
                    float r_root = 15;
                    float A_vb = A_gross - 2 * b_flange * t_flange + (t_web + 2 * r_root) * t_flange;
                    float f_yk = 275;//S275 Steel
                    float gammaM0 = 1.05F;//Material safety factor for steel
                    returnValue = Convert.ToSingle(A_vb * f_yk / Math.Sqrt(3) / gammaM0);
                }
                else
                    if (Code == "EC8")
                    {
                        ;
                    }
                    else
                        if (Code == "NTC")
                        {
                            // For "NTC" the value comes from VrdNTC; a code matching neither
                            // branch leaves the result at 0.
                            VrdNTC(f, RectangSectionTemplate, concreteCore, concreteUnconfined, steel, b, h, Csup, Asw, out returnValue);
                        }

            // Every branch is divided by 1000 here, including the fixed values above.
            return returnValue / 1000;
        }

        /// <summary>
        /// Shear resistance as the smallest of three values: concrete alone (VrdVcVw, never below
        /// the vmin floor), stirrups (Vrdw) and concrete struts (VrdN). Widths, depths and areas
        /// arrive already scaled by ComputeVrd.
        /// </summary>
        private static void VrdNTC(Frame f, RectangularSectionTemplate RectangSectionTemplate, ConcreteMaterial concreteCore, ConcreteMaterial concreteUnconfined, SteelMaterial steel, float bw, float h, float c, float Asw, out float Vrd)
        {
            float VrdVcVw;
            float VrdN;
            float Vrdw;
            float alphacw = 1;
            float gammaBeta = 1.5F;//=1.5
            float gammaS = 1.05F;
            // The frame's axial end force is scaled by 1000 to match the stress terms.
            float NEd = Convert.ToSingle(f.F1x) * 1000;
            //calcoliamo l'area delle armature
            float Asl = 100 * Convert.ToSingle(RectangSectionTemplate.AsInf() + RectangSectionTemplate.AsSup() + RectangSectionTemplate.AsLat());
            // Lever arm is depth minus cover.
            float z = h - c;
            // Size factor capped at 2: z = 450 gives 1 + √(200/450) ≈ 1.667, while any z of 200 or
            // less gives 2.
            float k = Convert.ToSingle(Math.Min(1 + Math.Pow(200 / z, 0.5), 2.0));
            // Reinforcement ratio uses bottom, top and side bar areas over bw·z.
            float rol = Asl / (bw * z);
            float fck = 10 * concreteCore.fc;
            float fyd = 10 * steel.fydCompr;
            // Compression stress is never below 0, so tension counts as 0 in every term using it.
            float sigmaCp = Math.Max(0, NEd / (bw * h));
            // Minimum concrete shear stress: with k ≈ 1.667 and fck = 25 it is 0.035·2.152·5 ≈
            // 0.377.
            float vmin = Convert.ToSingle(0.035 * Math.Pow(k, 1.5) * Math.Pow(fck, 0.5));
            // Stirrup spacing, scaled by 10 like the other lengths.
            float s = 10 * RectangSectionTemplate.Sh;
            float kcw = 0.0F;
            float together = 1;
            float nu1 = 1;
            // nuu starts at 1 and keeps that value when sigmaCp reaches fck/gammaBeta or more,
            // since none of the ranges below covers that case.
            float nuu = 1;//Strength reduction factor for concrete cracked in shear..define table
            //Maximum allowable shear stresses according(7.61),(7.62)
            #region nu1
            if (sigmaCp >= 0 & sigmaCp < 0.25 * fck / gammaBeta)
                nuu = 1 + sigmaCp / fck / gammaBeta;
            else if (sigmaCp >= 0.25 * fck / gammaBeta & sigmaCp < 0.5 * fck / gammaBeta)
                nuu = 1.25F;
            else if (sigmaCp >= 0.5 * fck / gammaBeta & sigmaCp < fck / gammaBeta)
                nuu = 2.5F * (1 - sigmaCp / fck / gammaBeta);
            else if (sigmaCp < 0)
                nuu = 1;
            #endregion
            // Half of fck/gammaBeta, used as the strut stress in VrdN.
            float gammaC = Convert.ToSingle(0.5 * fck / gammaBeta);
            // Larger of the reinforced-concrete formula and the vmin floor, both including
            // 0.15·sigmaCp and multiplied by bw·z.
            VrdVcVw = Convert.ToSingle(Math.Max((0.18F * k * Math.Pow(100 * rol * fck, 1.0 / 3) / gammaBeta / alphacw + 0.15 * sigmaCp) * bw * z, (vmin + 0.15 * sigmaCp) * bw * z));
            //Vrdw - shear resistance thanks to iron cross
            Vrdw = 0.9F * z * (Asw / s) * (fyd / gammaS) * (kcw + together) * nu1;

            //Vrdmax - Shear resistance thanks to struts of the cracked concrete for iron cross
            VrdN = 0.9F * z * bw * nuu * gammaC * (together + kcw) / (1F + together * together);

            // The weakest of the three mechanisms sets the resistance.
            Vrd = Math.Min(Vrdw, Math.Min(VrdN, VrdVcVw));
        }

        /// <summary>
        /// Resolves the frame's rectangular section template and, through its material keys, the
        /// confined concrete, unconfined concrete and reinforcement steel. A template of another
        /// type comes back null from the as cast.
        /// </summary>
        private static void GetInfoSection(Model model, Frame f, out RectangularSectionTemplate RectangSectionTemplate, out ConcreteMaterial concreteCore, out ConcreteMaterial concreteUnconfined, out SteelMaterial steel)
        {
            RectangSectionTemplate = model.Collections.Templates[f.SectionTemplateKey] as RectangularSectionTemplate;

            concreteCore = model.Collections.Templates[RectangSectionTemplate.MaterialKey] as ConcreteMaterial;
            concreteUnconfined = model.Collections.Templates[RectangSectionTemplate.UnconfinedMaterialKey] as ConcreteMaterial;
            steel = model.Collections.Templates[RectangSectionTemplate.ReinforcementMaterialKey] as SteelMaterial;
        }

        /// <summary>
        /// Restores every element collection to its initial state for step 0, one collection after
        /// another, with the elements inside each collection handled in parallel by PLINQ.
        /// </summary>
        internal static void SetInitial(Collections Collections)
        {
            Collections.NodeC.Collection.Select(c => c.Value.GetAs<NodeC>()).AsParallel().ForAll(r =>
                {
                    r.Status.SetInitial(r);
                });

            Collections.Quads.Collection.Select(c => c.Value.GetAs<Quad>()).AsParallel().ForAll(r =>
            {
                r.Status.SetInitial(r);
            });

            Collections.Fibers.Collection.Select(c => c.Value.GetAs<Fiber>()).AsParallel().ForAll(r =>
            {
                r.Status.SetInitial(r);
            });

            Collections.Vertices.Collection.Select(c => c.Value.GetAs<Vertex>()).AsParallel().ForAll(r =>
            {
                r.Status.SetInitial(r);
            });

            Collections.Solids.Collection.Select(c => c.Value.GetAs<Solid>()).AsParallel().ForAll(r =>
            {
                r.Status.SetInitial(r);
            });

            Collections.Restraints.Collection.Select(c => c.Value.GetAs<Restraint>()).AsParallel().ForAll(r =>
            {
                r.Status.SetInitial(r);
            });

            Collections.Truss.Collection.Select(c => c.Value.GetAs<Truss>()).AsParallel().ForAll(tr =>
            {
                tr.Status.SetInitial(tr);

            });

            // Frames go through FrameOperations.SetInitial rather than their state's own
            // SetInitial.
            Collections.Frames.Collection.Select(c => c.Value.GetAs<Frame>()).AsParallel().ForAll(f =>
            {
                ModelManagement.ComputationalElementsOperations.FrameOperations.SetInitial(f);
            });

            Collections.Interfaces.Collection.Select(c => c.Value.GetAs<Interface>()).AsParallel().ForAll(I =>
            {
                I.Status.SetInitial(I);
            });

        }

        /// <summary>
        /// Splits a fixed-width row into tokens. Each Replace pass roughly halves runs of spaces,
        /// so four passes collapse a run of up to 16 to one (16 → 8 → 4 → 2 → 1); a run of 17 ends
        /// as two spaces and yields an empty token.
        /// </summary>
        private static string[] GetArray(string line)
        {
            line = line.Replace("  ", " ");
            line = line.Replace("  ", " ");
            line = line.Replace("  ", " ");
            line = line.Replace("  ", " ");
            line = line.Trim();
            return line.Split(' ');
        }

        /// <summary>
        /// Number without rescaling. Like the other parsers, "-." becomes "-0." before
        /// invariant-culture parsing, and text that does not parse gives 0.
        /// </summary>
        private static double GetPure(string s)
        {
            double returnValue = 0;
            s = s.Replace("-.", "-0.");
            double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out returnValue);
            return returnValue;
        }

        /// <summary>
        /// Length tokens are divided by 10: "125" gives 12.5 and "-.4" gives -0.04.
        /// </summary>
        private static double GetLen(string s)
        {
            double returnValue = 0;
            s = s.Replace("-.", "-0.");
            double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out returnValue);
            returnValue /= 10;//(cm)
            return returnValue;
        }

        /// <summary>
        /// Rotations are returned as parsed, with no rescaling.
        /// </summary>
        private static double GetRotation(string s)
        {
            double returnValue = 0;
            s = s.Replace("-.", "-0.");
            double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out returnValue);
            return returnValue;
        }

        /// <summary>
        /// Velocity tokens are divided by 10.
        /// </summary>
        private static double GetVelocity(string s)
        {
            double returnValue = 0;
            s = s.Replace("-.", "-0.");
            double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out returnValue);
            returnValue /= 10;
            return returnValue;
        }

        /// <summary>
        /// Acceleration tokens are divided by 10, like lengths and velocities.
        /// </summary>
        private static double GetAcceleration(string s)
        {
            double returnValue = 0;
            s = s.Replace("-.", "-0.");
            double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out returnValue);
            returnValue /= 10;//(m/sec2)
            return returnValue;
        }

        /// <summary>
        /// Force tokens are divided by 1000: "2500" gives 2.5.
        /// </summary>
        private static double GetForce(string s)
        {
            double returnValue = 0;
            s = s.Replace("-.", "-0.");
            double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out returnValue);
            returnValue /= 1000;//(kN)
            return returnValue;
        }

        /// <summary>
        /// Moment tokens are divided by 10000: "-.25" becomes "-0.25" and gives -0.000025.
        /// </summary>
        private static double GetMoment(string s)
        {
            double returnValue = 0;
            s = s.Replace("-.", "-0.");
            double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out returnValue);
            returnValue /= 10000;//(kNm)
            return returnValue;
        }

        #endregion

        #region preliminary operations such as init(), insert...

        /// <summary>
        /// Sequential variant of the instance PreliminaryOperations; frames use
        /// FrameOperations.Init instead of the Bradevia section setup, with L still set first.
        /// </summary>
        internal static void PreliminaryOperations(ref Collections Collections)
        {
            // Same element order as the instance version: quads, vertices, solids, trusses, then
            // frames.
            List<Node> nodes = new List<Node>();

            SortedList<int, Vector3> normalsNode = new SortedList<int, Vector3>();
            Vector3[] normals = new Vector3[4];

            foreach (Quad c in Collections.Quads.Collection.Values)
            {
                c.Init();
                nodes = null;
                c.SetDiagonalQuad();
                c.Status = null; c.Status = new QuadState(c.Key);
            }

            foreach (Vertex c in Collections.Vertices.Collection.Values)
            {
                nodes = new List<Node>();
                for (int i = 0; i < 3; i++)
                {
                    Node n;
                    Collections.Nodes.Collection.TryGetValue(c.NodeKeys[i], out n);
                    nodes.Add(n);
                }
                c.SetGeometry(null);
                nodes = null;
                c.Status = null; c.Status = new VertexState(c.Key);
            }

            foreach (Solid c in Collections.Solids.Collection.Values)
            {
                ModelManagement.ComputationalElementsOperations.SolidOperations.Init(Collections, c);
                c.Status = null; c.Status = new SolidState(c.Key);
            }

            foreach (Truss c in Collections.Truss.Collection.Values)
            {
                nodes = new List<Node>();
                for (int i = 0; i < 2; i++)
                {
                    Node n;
                    Collections.Nodes.Collection.TryGetValue(c.NodeKeys[i], out n);
                    nodes.Add(n);
                }
                c.SetGeometry(true, false);
                nodes = null;
                c.Status = null; c.Status = new TrussState(c.Key);
                c.SetSpringTruss();
            }

            // Frame sections are emptied so that FrameOperations.Init below rebuilds them for each
            // frame in turn.
            Collections.FrameSections.Clear();
            foreach (Frame c in Collections.Frames.Collection.Values)
            {
                c.Status = null; c.Status = new FrameState(c, false);
                c.L = (Collections.Nodes.Get(c.NodeKeys[1]).GetAs<Node>().Point - Collections.Nodes.Get(c.NodeKeys[0]).GetAs<Node>().Point).Length();
                ModelManagement.ComputationalElementsOperations.FrameOperations.Init(Collections, c);
            }
            nodes = null;

        }

        #endregion

        #region GenerateLoadOfPushOverAnalysis

        /// <summary>
        /// Buckling analyses are left untouched; every other type gets pushover loads generated for
        /// the given combination, with the load generator's log and progress events forwarded only
        /// during that call.
        /// </summary>
        internal void PrepareModelForAnalysis(Collections Collections, Analysis An, int Combination, string PathSessionDir)
        {
            if (An.AnalysisTypeEnum != TypeAnalysisEnum.Buckling)
            {
                ModelManagement.Load.ModelLoadOperations.LogAnalysisEvent += new ModelManagement.Load.ModelLoadOperations.LogAnalysisEventHandler(ModelLoadOperations_LogAnalysisEvent);
                ModelManagement.Load.ModelLoadOperations.ProgressAnalysisEvent += new ModelManagement.Load.ModelLoadOperations.ProgressAnalysisEventHandler(ModelLoadOperations_ProgressAnalysisEvent);
                // The final false is passed unchanged to the load generator.
                ModelManagement.Load.ModelLoadOperations.GenerateLoadsForPushOverAnalysis(Collections, An, Combination, false);
                // Detached with freshly built delegates, which compare equal to those attached
                // above.
                ModelManagement.Load.ModelLoadOperations.LogAnalysisEvent -= new ModelManagement.Load.ModelLoadOperations.LogAnalysisEventHandler(ModelLoadOperations_LogAnalysisEvent);
                ModelManagement.Load.ModelLoadOperations.ProgressAnalysisEvent -= new ModelManagement.Load.ModelLoadOperations.ProgressAnalysisEventHandler(ModelLoadOperations_ProgressAnalysisEvent);
            }
        }

        /// <summary>
        /// Relays load-generation progress into the rounded, de-duplicated progress event.
        /// </summary>
        void ModelLoadOperations_ProgressAnalysisEvent(double Val)
        {
            ProgressAnalysisEvent_RaiseEvent(Val);
        }

        /// <summary>
        /// Relays load-generation log text to LogAnalysisEvent.
        /// </summary>
        void ModelLoadOperations_LogAnalysisEvent(string Val)
        {
            LogAnalysisEvent_RaiseEvent(Val);
        }

        #endregion

        #region Export as analytical model

        /// <summary>
        /// Converts a dimensionless value from base units into text with 7 digits in fixed-point
        /// form, replacing commas with dots so the text always uses a dot as decimal separator.
        /// </summary>
        private string ConvPure(float val)
        {
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.Pure, false, 7, "F").Replace(',', '.');
        }

        /// <summary>
        /// Double overload narrows to float and reuses the float version.
        /// </summary>
        private string ConvPure(double val)
        {
            return ConvPure(Convert.ToSingle(val));
        }

        /// <summary>
        /// Returns a converted number rather than text, unlike the string helpers.
        /// </summary>
        private float ConvForcePerLen(float val)
        {
            return unit.ConvertFromBase(val, DimensionalFigureEnum.ForcePerLen);
        }

        private float ConvForcePerSurface(float val)
        {
            return unit.ConvertFromBase(val, DimensionalFigureEnum.ForcePerSurface);
        }

        /// <summary>
        /// Force as fixed-point text with 7 digits and dot decimals.
        /// </summary>
        private string ConvForce(float val)
        {
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.Force, false, 7, "F").Replace(',', '.');
        }

        private string ConvForce(double val)
        {
            return unit.ConvertFromBaseToString(Convert.ToSingle(val), DimensionalFigureEnum.Force, false, 7, "F").Replace(',', '.');
        }

        /// <summary>
        /// Moment values are narrowed to float before conversion.
        /// </summary>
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

        /// <summary>
        /// Density uses exponent format with 6 digits, unlike the fixed-point helpers.
        /// </summary>
        private string ConvDensity(float val)
        {
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.Density, false, 6, "E").Replace(',', '.');
        }

        #endregion

    }
}
