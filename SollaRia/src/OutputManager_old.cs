/*
 * Reads solver result files (.num) back into the model's element states and reports progress, log
 * text and completion through the class's events. LoadResultAnalyses resets element states with
 * PreliminaryOperations. For each analysis queued for the solver and each of its states, it reads
 * only the step number from that state's file, marks the state, and finally raises a saving
 * request. ReadFileNumPartition loads one step's nodal displacements, velocities, accelerations
 * and frame end results into NodeC, frame and section states, descending through numbered
 * sub-model files when partition modelling is on, or resets every state for step 0. Numeric tokens
 * pass through small parse helpers with fixed divisors, and progress is deduplicated through the
 * shared progressValPrevious field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Globalization;
using ModelLibrary;
using Objects;
using Objects.Analyses;
using Objects.ComputationalElements;
using Objects.ElementStates;
using UtilityLibrary.Tipi;

using Objects.Object;
using Microsoft.Xna.Framework;
using ModelManagement;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.GeometryElementsOperations;
using Objects.Section;
using ModelManagement.Load;


namespace SollaRia
{
    /// <summary>
    /// Importa un file .num
    /// </summary>
    public class OutputManager_old
    {
        //Read Event Variables
        private double progressValPrevious;

        //Read Events
        public event EndTaskEventHandler EndTaskEvent;
        /// <summary>
        /// Raised by EndTask, which ReadFileNumPartition calls once after it has either loaded a
        /// step or reset the model for step 0.
        /// </summary>
        public delegate void EndTaskEventHandler();
        private void EndTask()
        {
            // The null check skips raising when nothing is subscribed; invoking a null event would
            // throw NullReferenceException.
            if (EndTaskEvent != null)
                EndTaskEvent();
        }

        public event SavingRequestEventHandler SavingRequestEvent;
        /// <summary>
        /// LoadResultAnalyses raises this once at its end, passing whether any combination was
        /// handled, model.GDL, the count of handled combinations, and 0 for the last two counts.
        /// </summary>
        public delegate void SavingRequestEventHandler(bool AnalysesExecuted, int Model_GDL, int AnalysesExecutedCompleted, int AnalysesExecutedNotCompleted, int AnalysesNotExecuted);
        internal void SavingRequestEvent_RaiseEvent(bool AnalysesExecuted, int Model_GDL, int AnalysesExecutedCompleted, int AnalysesExecutedNotCompleted, int AnalysesNotExecuted)
        {
            if (SavingRequestEvent != null)
                SavingRequestEvent(AnalysesExecuted, Model_GDL, AnalysesExecutedCompleted, AnalysesExecutedNotCompleted, AnalysesNotExecuted);
        }

        public event LogAnalysisEventHandler LogAnalysisEvent;
        /// <summary>
        /// Receives text from this class and, through the relay handlers, from dbOutputManager and
        /// ModelLoadOperations while they are subscribed.
        /// </summary>
        public delegate void LogAnalysisEventHandler(string Val);
        internal void LogAnalysisEvent_RaiseEvent(string Val)
        {
            if (LogAnalysisEvent != null)
                LogAnalysisEvent(Val);
        }

        public event ProgressAnalysisEventHandler ProgressAnalysisEvent;
        /// <summary>
        /// Handlers receive whole numbers only, because ProgressAnalysisEvent_RaiseEvent rounds
        /// before raising.
        /// </summary>
        public delegate void ProgressAnalysisEventHandler(double Val);
        internal void ProgressAnalysisEvent_RaiseEvent(double Val)
        {
            // Math.Round uses banker's rounding by default, so 12.5 becomes 12 and 13.5 becomes
            // 14.
            Val = Math.Round(Val);
            // Repeated values are suppressed: calls with 12.3, 12.4 and 12.6 raise 12 and then 13,
            // once each. Since progressValPrevious starts at 0, a first call with 0 raises
            // nothing.
            if (Val != progressValPrevious)
                if (ProgressAnalysisEvent != null)
                    ProgressAnalysisEvent(Val);
            // Stored whether or not anyone is subscribed, so the comparison always uses the last
            // rounded value passed in.
            progressValPrevious = Val;
        }

        #region Load Analysis results

        /// <summary>
        /// Records, for each queued analysis and each of its states, the step found in that state's
        /// .num file and marks the state. It loads no nodal or element results;
        /// ReadFileNumPartition does that. PreliminaryOperations runs first, so element states are
        /// fresh before any file is opened.
        /// </summary>
        public void LoadResultAnalyses(ref Model model, string PathSessionDir, string _UserFilePathAndName, int idModello)
        {
            var AllAnalyses = model.Collections.Analyses;
            // The loops below remove each visited analysis from AnalysesToExecuted until it is
            // empty.
            var AnalysesToExecuted = model.Collections.GetAnalysisForSolver();
            // A flat list of states for all queued analyses; CombinationsToExeute picks out those
            // of one analysis.
            var StatesToExecuted = model.Collections.GetAnalysisStateForSolver();
            var LoadFunctions = model.Collections.LoadFunctions;

            //eseguo le operazioni preliminari per i quadri (controllo ed assegnazioni iniziali)
            PreliminaryOperations(model.Collections);

            Analysis An;
            bool SavingRequest = false;
            int numAnCompleted = 0;
            int numPreviousLoop = 0;
            int numAnInInteration = 0;
            // One pass of this loop visits alternate entries, because the inner index advances
            // while entries are removed: with analyses a, b, c it reads a, then c (b has moved to
            // position 0), and the next pass reads b.
            while (AnalysesToExecuted.Count > 0)
            {
                numAnInInteration = 0;

                //### BUG ANALISI ND ####
                if (numPreviousLoop == AnalysesToExecuted.Count)
                    break; //esce dal ciclo e procede con il campionamento. es: analisi di campionamento ND dell'analisi multi step.. In questo caso rimane la multi step (è arrivata nell'ultima posizione della lista) che non è calcolata

                numPreviousLoop = AnalysesToExecuted.Count;

                // The bound is re-read after each removal, so the inner loop ends once the index
                // reaches the shrinking count.
                while (numAnInInteration < AnalysesToExecuted.Count)
                {
                    // Keys[i] gives the key at sorted position i, and the indexer then looks the
                    // analysis up by that key.
                    An = AnalysesToExecuted[AnalysesToExecuted.Keys[numAnInInteration++]];

                    // An analysis with no matching states runs no iteration here but is still
                    // removed below.
                    foreach (var state in CombinationsToExeute(StatesToExecuted, An))
                    {
                        int combination = state.Combination;

                        DateTime date1 = System.DateTime.Now;

                        LogAnalysisEvent_RaiseEvent(" ");
                        LogAnalysisEvent_RaiseEvent("#######################################################");
                        LogAnalysisEvent_RaiseEvent("Loading file .num, analysis: " + An.Name + " combination: " + combination.ToString());
                        // Resets the progress display; because of deduplication, 0 is raised only
                        // if the last reported value was not 0.
                        ProgressAnalysisEvent_RaiseEvent(0);

                        // These handlers are added once per combination and removed after the
                        // file is read, so messages are relayed once.
                        DBModelManager.dbOutputManager.LogAnalysisEvent += new DBModelManager.dbOutputManager.LogAnalysisEventHandler(dbOutputManager_LogAnalysisEvent);
                        DBModelManager.dbOutputManager.ProgressAnalysisEvent += new DBModelManager.dbOutputManager.ProgressAnalysisEventHandler(dbOutputManager_ProgressAnalysisEvent);

                    // The result file is named after the analysis, with "_" and the combination
                    // from combination 2 on, so each combination reads its own .num file.
                    string filename = Path.Combine(UtilityLibrary.IO.MVCManager.GetDBresults(_UserFilePathAndName), Helper.AnalysisFileName(An.Name, combination) + ".num");
                        // ReadFileNum sets the state's Step and State; a missing file is logged
                        // there and the loop carries on.
                        ReadFileNum(model, AllAnalyses, An, combination, PathSessionDir, filename);
                        // Removal with a new delegate instance works because delegates compare
                        // equal when they wrap the same method on the same target.
                        DBModelManager.dbOutputManager.LogAnalysisEvent -= new DBModelManager.dbOutputManager.LogAnalysisEventHandler(dbOutputManager_LogAnalysisEvent);
                        DBModelManager.dbOutputManager.ProgressAnalysisEvent -= new DBModelManager.dbOutputManager.ProgressAnalysisEventHandler(dbOutputManager_ProgressAnalysisEvent);
                        // Counts combinations, not analyses, and includes those whose file was
                        // missing and were marked ExecutedNotStarted.
                        numAnCompleted = numAnCompleted + 1;

                        //Misuro il tempo occorso
                        TimeSpan duration = System.DateTime.Now.Subtract(date1);
                        // TimeSpan.Minutes and Seconds are components, not totals: a read lasting
                        // 75 minutes 3 seconds prints 15 min 3 sec.
                        LogAnalysisEvent_RaiseEvent("Analysis [" + An.Name + ", combination " + combination.ToString() + "] executed in " + duration.Minutes.ToString() + " min " + duration.Seconds.ToString() + " sec");

                        // Set once any combination has been handled, whether or not its file
                        // existed.
                        SavingRequest = true;
                    }

                    // IndexOfValue gives An's position; Keys then turns that position into the key
                    // that Remove needs.
                    int myindex = AnalysesToExecuted.IndexOfValue(An);
                    myindex = AnalysesToExecuted.Keys[myindex];
                    AnalysesToExecuted.Remove(myindex);
                }
            }

            // This call passes 0 for the not-completed and not-executed counts.
            SavingRequestEvent_RaiseEvent(SavingRequest, model.GDL, numAnCompleted, 0, 0);
        }

        #endregion

        /// <summary>
        /// Gives quads, vertices, solids, truss and frames fresh status objects and rebuilt
        /// geometry, in that order. Only the quad phase reports progress.
        /// </summary>
        internal void PreliminaryOperations(Collections Collections)
        {
            var elementNodes = new List<Node>();
            SortedList<int, Vector3> NodesDislOnTransTheta;
            var t = new Vector3[4];

            double prog = 0;

            #region Init Quads
            // The check only keeps the quad log line from appearing when there are no quads.
            if (Collections.Quads.Count > 0)
            {
                LogAnalysisEvent_RaiseEvent("Preliminary operations.. Quad");
                foreach (Quad quad in Collections.Quads.Collection.Values)
                {
                    quad.Init(SolverCall: true);
                    elementNodes = null;
                    quad.SetDiagonalQuad();
                    quad.Status = new Objects.ElementStates.QuadState(quad.Key);
                    // prog is incremented before dividing, so the last quad reports 100; the 3rd
                    // of 8 quads gives 37.5, truncated to 37 by the int cast.
                    ProgressAnalysisEvent_RaiseEvent((int)((prog += 1) / Collections.Quads.Count * 100));
                }
            }
            #endregion

            #region Init VERTEX3

            prog = 0;
            // Each vertex takes its first three node keys; a key missing from Nodes leaves node
            // null, and null is added to the list passed to SetGeometry.
            foreach (Vertex vertex in Collections.Vertices.Collection.Values)
            {
                elementNodes = new List<Node>();
                for (int i = 0; i < 3; i++)
                {
                    Node node;
                    Collections.Nodes.Collection.TryGetValue(vertex.NodeKeys[i], out node);
                    elementNodes.Add(node);
                }
                // Unlike the static PreliminaryOperations, the collected nodes are passed to
                // SetGeometry here.
                vertex.SetGeometry(elementNodes, ShowAlert: true, SolverCall: true);
                elementNodes = null;
                vertex.Status = new Objects.ElementStates.VertexState(vertex.Key);
            }
            #endregion

            //SOLIDO
            #region Init Solido
            prog = 0;
            // Solids are initialised with SolverCall false, while quads and vertices pass true.
            foreach (Solid solid in Collections.Solids.Collection.Values)
            {
                ModelManagement.ComputationalElementsOperations.SolidOperations.Init(Collections, solid, SolverCall: false);
                solid.Status = new SolidState(solid.Key);
            }
            #endregion

            #region Init Truss
            prog = 0;
            foreach (Truss truss in Collections.Truss.Collection.Values)
            {
                elementNodes = new List<Node>();
                for (int k = 0; k < 2; k++)
                {
                    Node node;
                    Collections.Nodes.Collection.TryGetValue(truss.NodeKeys[k], out node);
                    elementNodes.Add(node.GetAs<Node>());
                }
                truss.SetGeometry(ShowAlert: true, SolverCall: false);
                elementNodes = null;
                truss.Status = new TrussState(truss.Key);
                truss.SetSpringTruss();
            }
            #endregion

            #region Init Frame
            // Sections are cleared before the frames run, because InitFrameSectionsBradevia
            // rebuilds them for every frame.
            Collections.FrameSections.Clear();
            prog = 0;
            _ = Collections.Frames.Count;
            // Frames are initialised in parallel, so InitFrameSectionsBradevia must tolerate
            // concurrent calls on the shared Collections, including the FrameSections it fills.
            Parallel.ForEach(Collections.Frames.Collection.Values, (frame, loopstate) =>
            {
                Frame fr = frame.GetAs<Frame>();
                fr.Status = new FrameState(fr, setInitial: false);
                // L is the straight distance between the first and second node points: points
                // (0,0,0) and (3,4,0) give 5. The ie31 block in ReadFileNumPartition divides end
                // moments by L, so a frame whose nodes coincide gets L 0 and those divisions yield
                // infinity or NaN.
                fr.L = (Collections.Nodes.Get(fr.NodeKeys[1]).GetAs<Node>().Point - Collections.Nodes.Get(fr.NodeKeys[0]).GetAs<Node>().Point).Length();
                FrameOperations.InitFrameSectionsBradevia(Collections, fr);
            });
            elementNodes = null;
            #endregion
        }

        /// <summary>
        /// Relays dbOutputManager progress into this class's event, so the same rounding and
        /// deduplication apply.
        /// </summary>
        private void dbOutputManager_ProgressAnalysisEvent(double val)
        {
            ProgressAnalysisEvent_RaiseEvent(val);
        }

        /// <summary>
        /// Relays dbOutputManager log text unchanged.
        /// </summary>
        private void dbOutputManager_LogAnalysisEvent(string val)
        {
            LogAnalysisEvent_RaiseEvent(val);
        }

        private List<AnalysisState> CombinationsToExeute(List<AnalysisState> states, Analysis An)
        {
            // Keeps the states whose Key equals the analysis key; the result is a new list, so
            // removals from AnalysesToExecuted during the loop do not affect it.
            return states.Cast<AnalysisState>().Where(x=> x.Key == An.Key).ToList();
        }

        private void ReadFileNum(Model model, SortedList<int, Analysis> AllAnalyses, Analysis An, int Combination, string PathSessionDir, string filename)
        {
            // A missing file is logged and the state is set to step 0 and ExecutedNotStarted,
            // without throwing.
            if (!File.Exists(filename))
            {
                LogAnalysisEvent_RaiseEvent("Unable to find file in " + filename);
                LogAnalysisEvent_RaiseEvent("Analysis " + An.Name + " not executed!");
                An.States[Combination].Step = 0;
                An.States[Combination].State = AnalysisStateEnum.ExecutedNotStarted;
                return;
            }
            FileInfo NumFile = new FileInfo(filename);
            // The file's size in bytes is the denominator of the progress ratio.
            long NumFileLength = NumFile.Length;
            float ProgressStep = 0;

            FileNumEnum FileBlockType = FileNumEnum.none;
            string Line;
            int LineId = 0;
            int step = 0;

            LogAnalysisEvent_RaiseEvent("Reading file: " + Path.GetFileName(filename));
            ProgressAnalysisEvent_RaiseEvent(0);



            using (StreamReader sr = new StreamReader(filename))
            {
                while ((Line = sr.ReadLine()) != null)
                {
                    // Counts two bytes per character and leaves out line terminators, so a
                    // 50-character line adds 100; the ratio passed to the progress event below is
                    // ProgressStep / NumFileLength with no factor of 100.
                    ProgressStep += Line.Length * 2; //Unicode -> doppio byte
                    // Empty lines are skipped entirely and do not advance LineId, so they never
                    // shift the step line's position inside a block.
                    if (Line.Length > 0)
                    {
                        // Only the exact header #io1 opens the block read here; any other line
                        // starting with # closes it, and data lines leave the block type
                        // unchanged.
                        if (Line == "#io1")
                        {
                            FileBlockType = FileNumEnum.io1;
                            LineId = 0;
                        }
                        else if (Line.FirstOrDefault() == '#')
                        {
                            FileBlockType = FileNumEnum.none;
                            LineId = 0;
                        }
                        if (FileBlockType == FileNumEnum.io1)
                        {
                            // The header is LineId 0, so LineId 2 is the second non-empty line
                            // after it. The first space-separated token is the step: the line "12
                            // 0.5" gives 12. A non-integer token makes int.Parse throw
                            // FormatException.
                            if (LineId == 2)
                            {
                                step = int.Parse(Line.Trim().Split(' ')[0]);
                            }
                        }

                        LineId += 1;
                        ProgressAnalysisEvent_RaiseEvent(ProgressStep / NumFileLength);
                    }
                }
            }
            // Written after the whole file is read, so a later io1 block overrides an earlier one;
            // a file with no io1 block leaves step 0 and the state is still marked
            // ExecutedCompleted.
            An.States[Combination].Step = step;
            An.States[Combination].State = AnalysisStateEnum.ExecutedCompleted;
        }

        /// <summary>
        /// Read file .num for partition modelling
        /// </summary>
        /// <param name="model">catalyzer Model</param>
        /// <param name="AnalysisKey">analysis key number</param>
        /// <param name="Combination">combination key number</param>
        /// <param name="PathSessionDir">session directory</param>
        /// <param name="filename">model name and path</param>
        /// <param name="step">analysis step</param>
        public void ReadFileNumPartition(Model model, int AnalysisKey, int Combination, string PathSessionDir, string filename, int step)
        {
            // Step 0 stands for the initial configuration: every element state is reset with
            // SetInitial and no file is read.
            if(step == 0)
            {
                SetInitial(model.Collections);
            } else
            {
                int id = 0;
                var AllAnalyses = model.Collections.Analyses;
                var An = AllAnalyses[AnalysisKey];

                // Builds the restart chain: the analysis itself first, then each analysis named by
                // InitialAnalysisKey, until a key of 0 or less. An ancestor lacking the requested
                // combination contributes its first state's key: combination 3 of analysis 7,
                // which restarts from analysis 4 that has only state 1, gives (7,3), (4,1). An
                // ancestor with no states makes First throw InvalidOperationException.
                int initialAnalysisKey = An.InitialAnalysisKey;
                List<AnalysisReference> lstInitialAnalyses = new List<AnalysisReference>();
                lstInitialAnalyses.Add(new AnalysisReference(An.Key, Combination));

                while (initialAnalysisKey > 0)
                {
                    Analysis initialAnalysis = AllAnalyses[initialAnalysisKey];
                    int initialCombinationKey = initialAnalysis.States.ContainsKey(Combination)? Combination: initialAnalysis.States.First().Key;
                    lstInitialAnalyses.Add(new AnalysisReference(initialAnalysisKey, initialCombinationKey));
                    initialAnalysisKey = initialAnalysis.InitialAnalysisKey;
                }

                // A chain of one means no restart, so loads for this analysis and combination are
                // generated before reading. A chain of exactly two leaves the model as it is, and
                // longer chains are only logged before reading goes on.
                if (lstInitialAnalyses.Count == 1)
                {

                    //aggiorna an e passa su quell'analisi...non va messo perchè è quella che legge in inziio metodo.... 
                    var initialAnalysisRef = lstInitialAnalyses[0];
                    int analysisKey = initialAnalysisRef.AnalysisKey;
                    int combinationKey = initialAnalysisRef.CombinationKey;
                    var anPrev = AllAnalyses[analysisKey];
                    PrepareModelForAnalysis(model.Collections, anPrev, combinationKey, PathSessionDir);
                }
                else if (lstInitialAnalyses.Count > 2)
                {
                    EventLoggerAndDebug.Logger.Log("Unable to load analysis " + An.Name + " ("+ Combination+ ") because restart from more than one analysis. ", EventLoggerAndDebug.DebugLevel.ERROR);
                    EventLoggerAndDebug.Logger.Log("Restart sequence of the analysis: " + An.Name + " (" + Combination + ")", EventLoggerAndDebug.DebugLevel.CONSOLE);

                    int cont = 1;
                    // Counting down lists the oldest analysis first and the requested one last,
                    // numbered from 1.
                    for (int i = lstInitialAnalyses.Count - 1; i >= 0; i--)
                    {
                        var initialAnalysisRef = lstInitialAnalyses[i];
                        int analysisKey = initialAnalysisRef.AnalysisKey;
                        int combinationKey = initialAnalysisRef.CombinationKey;
                        var anPrev = AllAnalyses[analysisKey];

                        EventLoggerAndDebug.Logger.Log(cont + ") Analyses: " + anPrev.Name + " (" + combinationKey + ")", EventLoggerAndDebug.DebugLevel.CONSOLE);
                        cont++;
                    }
                }

                //reset initial values
                foreach (NodeC nodeC in model.Collections.NodeC.Collection.Values)
                {
                    // Processed marks NodeC objects that got displacements from an in2 row;
                    // clearing it lets the #in3 handling find the restrained node and shift only
                    // values read in this load.
                    nodeC.Status.Processed = false;
                }

                // Starts null, so the first #in3 header of a matching step searches for a
                // restrained node; it is passed by ref so sub-model files reuse it.
                double[] UResctrained = null;
                // id 0 selects the main group's file; each file read advances it, including
                // sub-model files.
                ReadFileNumPartition(ref id, model, AllAnalyses, An, Combination, PathSessionDir, filename, An.MainGroupKey, step, ref UResctrained);
            }

            //Update GeometryBeams
            foreach(GeometryFrame geoFrame in model.Collections.GeometryFrames.Collection.Values)
            {
                // Chord rotations are recomputed for every geometry frame on both paths, after a
                // step 0 reset as well.
                GeometryFrameOperations.SetChordRotations(model.Collections, geoFrame);
            }
           
            // Raised after both the reset and the reading path; an exception thrown while reading
            // skips it.
            EndTask();
        }


        /// <summary>
        /// Read file .num for partition modelling
        /// </summary>
        /// <param name="id">file number id calculated (start with 0)</param>
        /// <param name="model">catalyzer Model</param>
        /// <param name="AllAnalyses">state analyses</param>
        /// <param name="An">analyses</param>
        /// <param name="Combination">combination key number</param>
        /// <param name="PathSessionDir">session directory</param>
        /// <param name="filename">model name and path</param>
        /// <param name="GroupKey">sub-model key</param>
        /// <param name="step">analysis step</param>
        /// <param name="Urestrained">displacements of the restrained node subtracted from the results</param>
        private void ReadFileNumPartition(ref int id, Model model, SortedList<int, Analysis> AllAnalyses, Analysis An, int Combination, string PathSessionDir, string filename, int GroupKey, int step, ref double[] Urestrained)
        {
            // GroupKey must name a GroupObjects template; otherwise the as cast yields null and
            // setting N throws NullReferenceException.
            GroupObjects CurrentGroup = model.Collections.Templates[GroupKey] as GroupObjects;
            // N is refreshed to the element count as a side effect of reading; GetFileName does
            // the same.
            CurrentGroup.N = CurrentGroup.ElementKeys.Count;
            // Sub-model files are the analysis name (with "_" and the combination from combination
            // 2 on) plus "#" and a three-digit index: with id 0 the file is "Name.num", with id 3
            // "Name#003.num".
            var _UserFilePathAndName = UtilityLibrary.IO.MVCManager.GetDBresults(filename)+"\\"+Helper.AnalysisFileName(An.Name, Combination);
            if (id > 0)
            {
                // ToString("000") pads to three digits; ids of 1000 and above give four or more.
                _UserFilePathAndName = _UserFilePathAndName + "#" + id.ToString("000") + ".num";
            } else
            {
                _UserFilePathAndName = _UserFilePathAndName + ".num";
            }

            FileNumEnum FileBlockType = FileNumEnum.none;
            int LineId = 0;
            string Line;
            string[] mystr;

            LogAnalysisEvent_RaiseEvent("Reading file: " + Path.GetFileName(_UserFilePathAndName));
            ProgressAnalysisEvent_RaiseEvent(0);
            // Gates every data block: true only after an io1 block names the requested step, and
            // kept until the next io1 block, so blocks of other steps in the same file are
            // skipped.
            bool elementCaseNumberOK = false;


            // There is no existence check here: a missing file makes the StreamReader constructor
            // throw FileNotFoundException, and the remaining sub-model files are not read.
            using (StreamReader sr = new StreamReader(_UserFilePathAndName))
            {
                while ((Line = sr.ReadLine()) != null)
                {

                    if (Line.Length > 0)
                    {
                        switch (Line)
                        {
                            case "#io1":
                                FileBlockType = FileNumEnum.io1;
                                LineId = 0;
                                break;
                            case "#in1":
                                FileBlockType = FileNumEnum.in1;
                                LineId = 0;
                                break;
                            case "#in2":
                                FileBlockType = FileNumEnum.in2;
                                LineId = 0;
                                break;
                            case "#in3":
                                FileBlockType = FileNumEnum.in3;
                                LineId = 0;
                                // The offset is applied when the #in3 header is reached, so it
                                // counts on the same step's in2 block coming first; nodes filled
                                // after this point are not shifted.
                                if(elementCaseNumberOK) {
                                    // A null offset, or one whose three values are equal such as
                                    // 0, 0, 0, triggers a new search for a restrained node.
                                    if (Urestrained == null || Urestrained.Max() - Urestrained.Min() == 0)
                                    {
                                        //imposto gli spostamenti dei soli nodi con vincoli attivi
                                        foreach (Restraint SupprItem in model.Collections.Restraints.Collection.Values)
                                        {
                                            // Takes the NodeC of each restraint's first key and
                                            // stops at the first one marked Processed, copying its
                                            // three translations U[0..2]; if none is processed,
                                            // Urestrained is left as it was.
                                            NodeC Vincolo = model.Collections.NodeC.Get(SupprItem.NodeCKey1);
                                            NodeC NCTemp = Vincolo.GetAs<NodeC>();
                                            if (NCTemp.Status.Processed)
                                            {

                                                Urestrained = new double[3];
                                                for (int j = 0; j < 3; j++)
                                                {
                                                    Urestrained[j] = NCTemp.Status.U[j];
                                                }
                                                break;
                                            }
                                        }
                                    }
                                    
                                    // Subtraction runs only for an offset that is set and not
                                    // constant: 0.2, 0, 0 is subtracted from every processed node,
                                    // while 1, 1, 1 or 0, 0, 0 is not.
                                    if (Urestrained != null && Urestrained.Max() - Urestrained.Min() != 0)
                                    {
                                        //applica sottrazione nodi
                                        foreach (NodeC Nodo in model.Collections.NodeC.Collection.Values)
                                        {
                                            if (Nodo.Status.Processed)
                                            {
                                                // Clearing Processed stops a node from being shifted
                                                // twice when a later file's #in3 header repeats the
                                                // subtraction; only translations are shifted,
                                                // rotations U[3..5] are left as read.
                                                Nodo.Status.Processed = false;
                                                for (int i = 0; i < 3; i++)
                                                {
                                                    Nodo.Status.U[i] = Nodo.Status.U[i] - Urestrained[i];
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            case "#in4":
                                FileBlockType = FileNumEnum.in4;
                                LineId = 0;
                                break;
                            case "#ie31":
                                FileBlockType = FileNumEnum.ie31;
                                LineId = 0;
                                break;
                            case "#ie31d1":
                                FileBlockType = FileNumEnum.ie31d1;
                                LineId = 0;
                                break;
                                case "#ie31d2":
                                FileBlockType = FileNumEnum.ie31d2;
                                LineId = 0;
                                break;
                            case "#ie50d1":
                                FileBlockType = FileNumEnum.ie50d1;
                                LineId = 0;
                                break;
                            case "#ie51":
                                FileBlockType = FileNumEnum.ie51;
                                LineId = 0;
                                break;
                        }

                        if (LineId > 0)
                        {
                            if (FileBlockType == FileNumEnum.io1)
                            {
                                // In an io1 block the second line after the header carries the
                                // step; its first token is compared with the requested step, and a
                                // non-integer token makes int.Parse throw.
                                if (LineId == 2)
                                {
                                    mystr = GetArray(Line); //Stringa in righe
                                    if (int.Parse(mystr[0]) == step)
                                    {
                                        elementCaseNumberOK = true;
                                    } else
                                    {
                                        elementCaseNumberOK = false;
                                    }
                                }
                            }

                            if(elementCaseNumberOK)
                            {
                                switch (FileBlockType)
                                {
                                    case FileNumEnum.in2: //spostamenti nodi
                                        // LineId 1 and 2 after each header are skipped, so rows
                                        // start at LineId 3; here LineId also counts empty lines,
                                        // unlike in ReadFileNum.
                                        if (LineId > 2)
                                        {
                                            // Each row needs at least seven tokens; a shorter row
                                            // makes the indexing below throw
                                            // IndexOutOfRangeException.
                                            mystr = GetArray(Line); //Stringa in righe

                                            // A break inside a switch case leaves the switch, so a
                                            // row with a bad key or an unknown node is skipped and
                                            // reading goes on.
                                            if (!int.TryParse(mystr[0], out int nodeKey) || !model.Collections.Nodes.ContainsKey(nodeKey))
                                                break; //skip model.Collections.Nodes[Num_Nodo]

                                            Node local_node = model.Collections.Nodes.Get(nodeKey).GetAs<Node>();

                                            // Results go to the first NodeC connected to the node;
                                            // nodes without one, or whose NodeC is not in the
                                            // collection, are skipped.
                                            if (local_node.NodecConnected.Count() > 0)
                                            {
                                                int nodec_key = local_node.NodecConnected.FirstOrDefault();
                                                //verifico che è stato creato
                                                if (!model.Collections.NodeC.ContainsKey(nodec_key))
                                                    break;

                                                NodeC mynodeC = model.Collections.NodeC.Get(nodec_key).GetAs<NodeC>();
                                                
                                                // Translations are divided by 10 and rotations kept
                                                // as read: tokens 25 and 0.01 give 2.5 and 0.01.
                                                mynodeC.Status.U[0] = GetLen(mystr[1]);
                                                mynodeC.Status.U[1] = GetLen(mystr[2]);
                                                mynodeC.Status.U[2] = GetLen(mystr[3]);
                                                mynodeC.Status.U[3] = GetRotation(mystr[4]);
                                                mynodeC.Status.U[4] = GetRotation(mystr[5]);
                                                mynodeC.Status.U[5] = GetRotation(mystr[6]);

                                                // Only displacement rows set Processed, which the
                                                // #in3 offset handling relies on.
                                                mynodeC.Status.Processed = true;

                                            }
                                        }
                                        break;

                                    case FileNumEnum.in3: //velocita dei nodi
                                        if (LineId > 2)
                                        {
                                            mystr = GetArray(Line); //Stringa in righe

                                            if (!int.TryParse(mystr[0], out int nodeKey) || !model.Collections.Nodes.ContainsKey(nodeKey))
                                                break; //skip model.Collections.Nodes[Num_Nodo]

                                            Node local_node = model.Collections.Nodes.Get(nodeKey).GetAs<Node>();

                                            if (local_node.NodecConnected.Count() > 0)
                                            {
                                                int nodec_key = local_node.NodecConnected.FirstOrDefault();
                                                //verifico che è stato creato
                                                if (!model.Collections.NodeC.ContainsKey(nodec_key))
                                                    break;

                                                NodeC mynodeC = model.Collections.NodeC.Get(nodec_key).GetAs<NodeC>();

                                                // V is created only when null; an existing array is
                                                // overwritten in place.
                                                if (mynodeC.Status.V == null)
                                                    mynodeC.Status.V = new double[6];
                                                // All six components, the rotational ones included,
                                                // are divided by 10 through GetVelocity.
                                                mynodeC.Status.V[0] = GetVelocity(mystr[1]);
                                                mynodeC.Status.V[1] = GetVelocity(mystr[2]);
                                                mynodeC.Status.V[2] = GetVelocity(mystr[3]);
                                                mynodeC.Status.V[3] = GetVelocity(mystr[4]);
                                                mynodeC.Status.V[4] = GetVelocity(mystr[5]);
                                                mynodeC.Status.V[5] = GetVelocity(mystr[6]);
                                            }
                                        }
                                        break;

                                    case FileNumEnum.in4: //accelerazioni dei nodi
                                        if (LineId > 2)
                                        {
                                            mystr = GetArray(Line); //Stringa in righe

                                            if (!int.TryParse(mystr[0], out int nodeKey) || !model.Collections.Nodes.ContainsKey(nodeKey))
                                                break; //skip model.Collections.Nodes[Num_Nodo]

                                            Node local_node = model.Collections.Nodes.Get(nodeKey).GetAs<Node>();

                                            if (local_node.NodecConnected.Count() > 0)
                                            {
                                                int nodec_key = local_node.NodecConnected.FirstOrDefault();
                                                //verifico che è stato creato
                                                if (!model.Collections.NodeC.ContainsKey(nodec_key))
                                                    break;

                                                NodeC mynodeC = model.Collections.NodeC.Get(nodec_key).GetAs<NodeC>();

                                                // A is created only when null; an existing array is
                                                // overwritten in place.
                                                if (mynodeC.Status.A == null)
                                                    mynodeC.Status.A = new double[6];
                                                // All six components, the rotational ones included,
                                                // are divided by 10 through GetAcceleration.
                                                mynodeC.Status.A[0] = GetAcceleration(mystr[1]);
                                                mynodeC.Status.A[1] = GetAcceleration(mystr[2]);
                                                mynodeC.Status.A[2] = GetAcceleration(mystr[3]);
                                                mynodeC.Status.A[3] = GetAcceleration(mystr[4]);
                                                mynodeC.Status.A[4] = GetAcceleration(mystr[5]);
                                                mynodeC.Status.A[5] = GetAcceleration(mystr[6]);
                                            }
                                        }
                                        break;

                                    case FileNumEnum.ie31: //forze interne nere traverso le rigidezze (solo momenti)
                                        if (LineId > 2)
                                        {
                                            mystr = GetArray(Line); //Stringa in righe

                                            // The first character of the key token is dropped
                                            // before parsing, so a token such as X12 gives frame
                                            // key 12.
                                            if (!int.TryParse(mystr[0].Remove(0, 1), out int frameKey) || !model.Collections.Frames.ContainsKey(frameKey))
                                                break;

                                            Frame frame = model.Collections.Frames.Get(frameKey).GetAs<Frame>();
                                            // End moments come from tokens 1 and 3, divided by
                                            // 10000, and the matching shears follow from
                                            // equilibrium over L: with F[1] 2, F[3] 4 and L 3,
                                            // F[0] is 2 and F[2] is -2. Tokens 2 and 4 fill F[5]
                                            // and F[7] the same way.
                                            frame.Status.F[1] = GetMoment(mystr[1]);
                                            frame.Status.F[3] = GetMoment(mystr[3]);
                                            frame.Status.F[2] = -(frame.Status.F[1] + frame.Status.F[3]) / frame.L;
                                            frame.Status.F[0] = (frame.Status.F[1] + frame.Status.F[3]) / frame.L;
                                            frame.Status.F[5] = GetMoment(mystr[2]);
                                            frame.Status.F[7] = GetMoment(mystr[4]);
                                            frame.Status.F[4] = -(frame.Status.F[5] + frame.Status.F[7]) / frame.L;
                                            frame.Status.F[6] = (frame.Status.F[5] + frame.Status.F[7]) / frame.L;
                                            // The axial token, divided by 1000, is stored with
                                            // opposite signs at the two ends; torsion from token 6
                                            // fills F[10] and F[11] likewise.
                                            frame.Status.F[8] = -GetForce(mystr[5]);
                                            frame.Status.F[9] = GetForce(mystr[5]);
                                            frame.Status.F[10] = GetMoment(mystr[6]);
                                            frame.Status.F[11] = -frame.Status.F[10];
                                            // End displacements come from the NodeC states, so the
                                            // same step's in2 block must precede this one for them
                                            // to be current.
                                            NodeC NC1 = model.Collections.NodeC.Get(frame.NodeCKey1);
                                            NodeC NC2 = model.Collections.NodeC.Get(frame.NodeCKey2);

                                            // Convert.ToSingle narrows each value to float
                                            // precision for Vector3.
                                            Vector3 PL1 = new Vector3(Convert.ToSingle(NC1.Status.U[0]), System.Convert.ToSingle(NC1.Status.U[1]), Convert.ToSingle(NC1.Status.U[2]));
                                            Vector3 RR1 = new Vector3(Convert.ToSingle(NC1.Status.U[3]), Convert.ToSingle(NC1.Status.U[4]), Convert.ToSingle(NC1.Status.U[5]));
                                            Vector3 PL2 = new Vector3(Convert.ToSingle(NC2.Status.U[0]), Convert.ToSingle(NC2.Status.U[1]), Convert.ToSingle(NC2.Status.U[2]));
                                            Vector3 RR2 = new Vector3(Convert.ToSingle(NC2.Status.U[3]), Convert.ToSingle(NC2.Status.U[4]), Convert.ToSingle(NC2.Status.U[5]));

                                            // Translations and rotations of both ends are rotated
                                            // into the frame's local system before being
                                            // reordered.
                                            PL1 = frame.ReferenceSystem.GetVector3RotatedToLocalReferenceSystem(PL1);
                                            RR1 = frame.ReferenceSystem.GetVector3RotatedToLocalReferenceSystem(RR1);
                                            PL2 = frame.ReferenceSystem.GetVector3RotatedToLocalReferenceSystem(PL2);
                                            RR2 = frame.ReferenceSystem.GetVector3RotatedToLocalReferenceSystem(RR2);

                                            // Local order: transverse Y with Z rotation per end (0
                                            // to 3), transverse Z with Y rotation (4 to 7), axial
                                            // X (8 and 9), torsion X (10 and 11). The 12 columns
                                            // read through ReadN, ReadNrot and ReadB below are
                                            // multiplied in this order.
                                            frame.Status.U[0] = PL1.Y;
                                            frame.Status.U[1] = RR1.Z;
                                            frame.Status.U[2] = PL2.Y;
                                            frame.Status.U[3] = RR2.Z;
                                            frame.Status.U[4] = PL1.Z;
                                            frame.Status.U[5] = RR1.Y;
                                            frame.Status.U[6] = PL2.Z;
                                            frame.Status.U[7] = RR2.Y;
                                            frame.Status.U[8] = PL1.X;
                                            frame.Status.U[9] = PL2.X;
                                            frame.Status.U[10] = RR1.X;
                                            frame.Status.U[11] = RR2.X;

                                            // A frame with no section keys gets them from
                                            // FrameOperations.Init before its sections are read.
                                            if (frame.SectionKeys == null)
                                            {
                                                FrameOperations.Init(model.Collections, frame);
                                            }
                                            for (int secInd = 0; secInd < frame.NSections; secInd++)
                                            {
                                                var section = model.Collections.FrameSections.Get(frame.SectionKeys[secInd]) as FrameSection;
                                                // Called before ReadN, ReadNrot and ReadB are read
                                                // for this section.
                                                frame.ComputeShapeFunctions(section);

                                                // Section displacements and rotations are 3-by-12
                                                // products with the local end values, accumulated
                                                // from zero.
                                                for (int i = 0; i < 3; i++)
                                                {
                                                    section.Status.DisplacementsSx[i] = 0;
                                                    section.Status.RotationsSx[i] = 0;
                                                    for (int j = 0; j < 12; j++)
                                                    {
                                                        section.Status.DisplacementsSx[i] = section.Status.DisplacementsSx[i] + section.ReadN(i, j) * frame.Status.U[j];
                                                        section.Status.RotationsSx[i] = section.Status.RotationsSx[i] + section.ReadNrot(i, j) * frame.Status.U[j];
                                                    }
                                                }

                                                // Four deformation components come from ReadB times
                                                // U; Forces is zeroed here and set below.
                                                for (int i = 0; i < 4; i++)
                                                {
                                                    section.Status.Deformations[i] = 0;
                                                    section.Status.Forces[i] = 0;
                                                    for (int j = 0; j < 12; j++)
                                                    {
                                                        section.Status.Deformations[i] = section.Status.Deformations[i] + section.ReadB(i, j) * frame.Status.U[j];
                                                    }
                                                }



                                                // With the distributed terms Qx1 to Qt1 set to 0 on
                                                // the frame, the section forces reduce to end terms:
                                                // M1y 5, F1z 2 and abscissa 1.5 give Forces[1] = 8.
                                                frame.Qx1 = 0;
                                                frame.Qy1 = 0;
                                                frame.Qz1 = 0;
                                                frame.Qt1 = 0;

                                                section.Status.Forces[0] = -frame.F1x - frame.Qx1 * section.Abscissa;
                                                section.Status.Forces[1] = frame.M1y + frame.F1z * section.Abscissa + frame.Qz1 * Math.Pow(section.Abscissa, 2) / 2;
                                                section.Status.Forces[2] = frame.M1z - frame.F1y * section.Abscissa - frame.Qy1 * Math.Pow(section.Abscissa, 2) / 2;
                                                section.Status.Forces[3] = frame.M1x + frame.Qt1 * section.Abscissa;
                                            }
                                        }
                                        break;

                                    case FileNumEnum.ie31d1:

                                        if (LineId > 2)
                                        {
                                            mystr = GetArray(Line); //Stringa in righe

                                            if (!int.TryParse(mystr[0].Remove(0, 1), out int frameKey) || !model.Collections.Frames.ContainsKey(frameKey))
                                                break;

                                            Frame frame = model.Collections.Frames.Get(frameKey).GetAs<Frame>();

                                            // Four rotations, then two values taken without
                                            // scaling through GetPure; the row needs at least
                                            // seven tokens.
                                            frame.Status.LocalRotations[0] = GetRotation(mystr[1]);
                                            frame.Status.LocalRotations[1] = GetRotation(mystr[2]);
                                            frame.Status.LocalRotations[2] = GetRotation(mystr[3]);
                                            frame.Status.LocalRotations[3] = GetRotation(mystr[4]);
                                            frame.Status.LocalRotations[4] = GetPure(mystr[5]);
                                            frame.Status.LocalRotations[5] = GetPure(mystr[6]);


                                        }break;
                                }
                            }
                        }
                    }

                    // Advances on every line, empty ones included, so a header's following lines
                    // are counted even when blank.
                    LineId += 1;
                }
            }

            // id is advanced after this file and before children recurse, so files are numbered in
            // pre-order: a main group with children A (with child A1) and B reads ids 0, 1, 2, 3
            // for main, A, A1, B.
            id = id + 1;
            // Without partition modelling only the main group's file is read.
            if (An.UsePartitionModeling)
                foreach (UtilityLibrary.KeyElementTypePair kvpk in CurrentGroup.ChildrenKeys)
                {
                    var b = model.Collections.Templates[kvpk.Key];
                    // Children share Urestrained by ref, so an offset found in an earlier file is
                    // reused instead of searched again, as long as it is not constant.
                    ReadFileNumPartition(ref id, model, AllAnalyses, An, Combination, PathSessionDir, filename, kvpk.Key, step, ref Urestrained);
                }
        }



        /// <summary>
        /// Restituisce il nome del file .num del sotto-modello indicato da id
        /// </summary>
        public string GetFileName(ref int id, Model model, SortedList<int, Analysis> AllAnalyses, Analysis An, int Combination, string PathSessionDir, string filename, int GroupKey, int step)
        {
            // Builds the name from filename's own directory and base name rather than through
            // GetDBresults and AnalysisFileName; only id and filename shape the result, and the
            // group lookup sets N as a side effect.
            GroupObjects CurrentGroup = model.Collections.Templates[GroupKey] as GroupObjects;
            CurrentGroup.N = CurrentGroup.ElementKeys.Count;

            //the first .num file has not number
            string _UserFilePathAndName;
            if (id > 0)
            {
                // With id 4, dir\Model.num becomes dir\Model#004.num; id 0 returns filename
                // unchanged.
                _UserFilePathAndName = Path.GetDirectoryName(filename)+"\\"+Path.GetFileNameWithoutExtension(filename) + "#" + id.ToString("000") + ".num";
            }
            else
            {
                _UserFilePathAndName = filename;
            }

            return _UserFilePathAndName;
        }

        internal static void SetInitial(Collections Collections)
        {
            // Resets element states one collection at a time: PLINQ ForAll runs a collection's
            // elements in parallel and returns only when that collection is done. Frames go
            // through FrameOperations.SetInitial rather than their status.
            Collections.NodeC.Collection.AsParallel().Select(c => c.Value.GetAs<NodeC>()).ForAll(r => r.Status.SetInitial(r));
            Collections.Quads.Collection.AsParallel().Select(c => c.Value.GetAs<Quad>()).ForAll(r => r.Status.SetInitial(r));
            Collections.Fibers.Collection.AsParallel().Select(c => c.Value.GetAs<Fiber>()).ForAll(r => r.Status.SetInitial(r));
            Collections.Vertices.Collection.AsParallel().Select(c => c.Value.GetAs<Vertex>()).ForAll(r => r.Status.SetInitial(r));
            Collections.Solids.Collection.AsParallel().Select(c => c.Value.GetAs<Solid>()).ForAll(r => r.Status.SetInitial(r));
            Collections.Restraints.Collection.AsParallel().Select(c => c.Value.GetAs<Restraint>()).ForAll(r => r.Status.SetInitial(r));
            Collections.Truss.Collection.AsParallel().Select(c => c.Value.GetAs<Truss>()).ForAll(tr => tr.Status.SetInitial(tr));
            Collections.Frames.Collection.AsParallel().Select(c => c.Value.GetAs<Frame>()).ForAll(f => FrameOperations.SetInitial(f));
            Collections.Interfaces.Collection.AsParallel().Select(c => c.Value.GetAs<Interface>()).ForAll(I => I.Status.SetInitial(I));

        }

        private static string[] GetArray(string line)
        {
            // Each pass roughly halves runs of spaces, so four passes collapse runs of up to 16
            // into one; a run of 17 shrinks to 9, 5, 3, 2 and leaves an empty token after Split.
            // Tabs are not treated as separators.
            line = line.Replace("  ", " ");
            line = line.Replace("  ", " ");
            line = line.Replace("  ", " ");
            line = line.Replace("  ", " ");
            line = line.Trim();
            return line.Split(' '); //Stringa in righe
        }

        private static double GetPure(string s)
        {
            double x = 0;
            // Each "-." becomes "-0." before an invariant-culture parse; a failed parse gives 0
            // instead of an exception. NumberStyles.Any also accepts thousands separators, so
            // "1,5" parses as 15.
            s = s.Replace("-.", "-0.");
            if (double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out x))
                return x;
            else
                return 0;
        }

        private static double GetLen(string s)
        {
            double x = 0;
            // Same parsing as GetPure, divided by 10: "25" gives 2.5, an unparsable token 0.
            s = s.Replace("-.", "-0.");
            if (double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out x))
                return x / 10;
            else
                return 0;
        }

        private static double GetRotation(string s)
        {
            double x = 0;
            // Same operations as GetPure: rotations are returned unscaled.
            s = s.Replace("-.", "-0.");
            if (double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out x))
                return x;
            else
                return 0;
        }

        private static double GetVelocity(string s)
        {
            double x = 0;
            // Divides by 10, like GetLen.
            s = s.Replace("-.", "-0.");
            if (double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out x))
                return x / 10;
            else
                return 0;
        }

        private static double GetAcceleration(string s)
        {
            double x = 0;
            // Divides by 10, like GetLen.
            s = s.Replace("-.", "-0.");
            if (double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out x))
                return x / 10;
            else
                return 0;
        }


        private static double GetForce(string s)
        {
            double x = 0;
            // Divides by 1000: "1500" gives 1.5.
            s = s.Replace("-.", "-0.");
            if (double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out x))
                return x / 1000;
            else
                return 0;
        }

        private static double GetMoment(string s)
        {
            double x = 0;
            // Divides by 10000: "25000" gives 2.5.
            s = s.Replace("-.", "-0.");
            if (double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out x))
                return x / 10000;
            else
                return 0;
        }


        /// <summary>
        /// Static variant of the preliminary pass with no logging or progress: frames run
        /// sequentially, vertex SetGeometry gets null instead of the node list, and frames are
        /// initialised with FrameOperations.Init rather than InitFrameSectionsBradevia.
        /// </summary>
        internal static void PreliminaryOperations(ref Collections Collections)
        {
            var elementNodes = new List<Node>();
            SortedList<int, Vector3> NodesDislOnTransTheta;
            var t = new Vector3[4];

            #region Init Quads
            foreach (Quad quad in Collections.Quads.Collection.Values)
            {
                quad.Init(SolverCall: true);
                elementNodes = null;
                quad.SetDiagonalQuad();
                quad.Status = null;
                quad.Status = new Objects.ElementStates.QuadState(quad.Key);
            }
            #endregion

            #region Init Vertex3
            foreach (Vertex vertex in Collections.Vertices.Collection.Values)
            {
                elementNodes = new List<Node>();
                for (int i = 0; i < 3; i++)
                {
                    Node n;
                    Collections.Nodes.Collection.TryGetValue(vertex.NodeKeys[i], out n);
                    elementNodes.Add(n);
                }
                vertex.SetGeometry(null, ShowAlert: true, SolverCall: true);
                elementNodes = null;
                vertex.Status = null;
                vertex.Status = new Objects.ElementStates.VertexState(vertex.Key);
            }
            #endregion

            #region Init Solido - shell
            //Init Shell
            foreach (Solid solid in Collections.Solids.Collection.Values)
            {
                ModelManagement.ComputationalElementsOperations.SolidOperations.Init(Collections, solid, SolverCall: false);
                solid.Status = null;
                solid.Status = new SolidState(solid.Key);
            }
            #endregion

            #region Init Truss
            foreach (Truss truss in Collections.Truss.Collection.Values)
            {
                elementNodes = new List<Node>();
                for (int k = 0; k < 2; k++)
                {
                    Node n;
                    Collections.Nodes.Collection.TryGetValue(truss.NodeKeys[k], out n);
                    elementNodes.Add(n.GetAs<Node>());
                }
                truss.SetGeometry(ShowAlert: true, SolverCall: false);
                elementNodes = null;
                truss.Status = null;
                truss.Status = new TrussState(truss.Key);
                truss.SetSpringTruss();
            }
            #endregion

            #region Init Frame
            // FrameSections is emptied before the frames are initialised, one after another.
            Collections.FrameSections.Clear();
            foreach (Frame frame in Collections.Frames.Collection.Values)
            {
                frame.Status = null;
                frame.Status = new FrameState(frame, setInitial: false);
                // Same length rule as in the instance pass: node points (0,0,0) and (3,4,0) give L
                // 5.
                frame.L = (Collections.Nodes.Get(frame.NodeKeys[1]).GetAs<Node>().Point - Collections.Nodes.Get(frame.NodeKeys[0]).GetAs<Node>().Point).Length();
                ModelManagement.ComputationalElementsOperations.FrameOperations.Init(Collections, frame);
            }
            #endregion


            elementNodes = null;

        }
        internal void PrepareModelForAnalysis(Collections Collections, Analysis An, int Combination, string PathSessionDir)
        {
            // Push-over loads are generated for every analysis type except AN5, for the given
            // combination and without plotting.
            if (An.AnalysisTypeEnum != TypeAnalysisEnum.AN5)
            {
                // The relay handlers are attached only for the duration of the load generation and
                // removed right after.
                ModelLoadOperations.LogAnalysisEvent += new ModelLoadOperations.LogAnalysisEventHandler(ModelLoadOperations_LogAnalysisEvent);
                ModelLoadOperations.ProgressAnalysisEvent += new ModelLoadOperations.ProgressAnalysisEventHandler(ModelLoadOperations_ProgressAnalysisEvent);
                ModelLoadOperations.GenerateLoadsForPushOverAnalysis(Collections, An, Combination, plotLoads: false);
                ModelLoadOperations.LogAnalysisEvent -= new ModelLoadOperations.LogAnalysisEventHandler(ModelLoadOperations_LogAnalysisEvent);
                ModelLoadOperations.ProgressAnalysisEvent -= new ModelLoadOperations.ProgressAnalysisEventHandler(ModelLoadOperations_ProgressAnalysisEvent);
            }
        }


        #region ModelLoadOperations Thread Handlers
        /// <summary>
        /// Forwards load-generation progress into ProgressAnalysisEvent_RaiseEvent, so it is
        /// rounded and deduplicated like local progress.
        /// </summary>
        private void ModelLoadOperations_ProgressAnalysisEvent(double Val)
        {
            ProgressAnalysisEvent_RaiseEvent(Val);
        }

        private void ModelLoadOperations_LogAnalysisEvent(string Val)
        {
            // Forwards load-generation log text unchanged.
            LogAnalysisEvent_RaiseEvent(Val);
        }

        #endregion
    }
}
