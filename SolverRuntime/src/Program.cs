/*
 * Runs a queue of structural analyses over a model and relays their log text, progress and graph
 * data to subscribers through events. RunAnalyses opens the results database, prepares the model
 * and loops over the pending analyses and their load combinations. Combinations whose restart
 * source is not ready are skipped; the rest go to ExecuteAnalysis, which builds the static,
 * dynamic or modal procedure by analysis type and passes it this instance and the shared linear
 * system. The per-DOF error arrays are guarded by the static oLock and sized from Gdl, which reads
 * through to the model, so RunAnalyses must set the model before Gdl or SetErrorDof are used. At
 * the end the states are summed up, a saving request is raised and the database is closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EventLoggerAndDebug;
using ModelLibrary;
using Objects;
using Objects.Analyses;
using Objects.ComputationalElements;
using UtilityLibrary;
using UtilityLibrary.IO;
using UtilityLibrary.Tipi;
using MatrixManager;
using ModelLibrary.ComputationalElements;
using System.Threading;
using DBManagement;
using DBModelManager;
using SolverRuntime.AnalysisProcedure;

namespace SolverRuntime
{
    public class Program
    {
        #region Fields

        /// <summary>
        /// Last progress value after rounding; ProgressAnalysisEvent_RaiseEvent compares against it
        /// to drop repeated values.
        /// </summary>
        double progressValPrevious = 0;
        /// <summary>
        /// Linear system created by RunAnalyses and given to each analysis procedure; SetErrorDof
        /// reads its right-hand side and the labile check reads its stiffness diagonal.
        /// </summary>
        internal LinearSystem _LS = null;
        internal double _maxU = 0;
        internal int _elemMaxUKey;
        internal ElementTypeEnum _elemMaxUType;
        /// <summary>
        /// One-based DOF numbers (1, 2, 3, ...) filled by SetErrorDof and used as the x values of
        /// the per-DOF error graph; released after RunAnalyses finishes its loop.
        /// </summary>
        internal double[] DOF = null;
        internal double[] ErrorDOF = null;
        /// <summary>
        /// Per-DOF running maximum of |b_i| since the last iteration-0 reset; SetErrorDof divides
        /// the current residual by it.
        /// </summary>
        internal double[] ErrorDOFinitial = null;
        /// <summary>
        /// Fallback divisor for DOFs whose running maximum is zero; reset to 0 at iteration 0 and
        /// recomputed on the next later iteration.
        /// </summary>
        double maxErrorDOFinitial = 0;
        /// <summary>
        /// Static, so every instance shares this one lock around the error arrays, including the
        /// thread started by InitErrorDof.
        /// </summary>
        internal static object oLock = new object();
        /// <summary>
        /// RunAnalyses reads this right after PrepareModelForAnalysis; any non-zero value sends the
        /// combination to the labile-structure report instead of solving.
        /// </summary>
        int _indexFactK = 0;
        /// <summary>
        /// Set by RunAnalyses; Gdl dereferences it, so Gdl, SetErrorDof and InitErrorDof need
        /// RunAnalyses to have started first.
        /// </summary>
        ModelLibrary.Model model = null;
        /// <summary>
        /// Read by GetValueGraphAnalysis when the analysis has no master point in the model; the
        /// local U in AddValueGraphStaticAnalysis hides this field.
        /// </summary>
        internal Vector U = null;
        internal Vector V = null;
        /// <summary>
        /// Cleared at the start of every ExecuteAnalysis call, so it only applies to the analysis
        /// running at the time.
        /// </summary>
        public bool stopAndContinue = false;
        /// <summary>
        /// When set, RunAnalyses marks each remaining combination as still to be executed instead
        /// of running it.
        /// </summary>
        public bool stop = false;

        #endregion



        #region Methods

        /// <summary>
        /// The entry point has an empty body; analyses only run when a caller creates an instance
        /// and calls RunAnalyses.
        /// </summary>
        [STAThread]
        public static void Main()
        {
        }

        #region Event

        #region Definition

        public delegate void SavingRequestEventHandler(bool AnalysesExecuted);
        /// <summary>
        /// Raised once at the end of RunAnalyses with true when at least one state was executed,
        /// whether completed or not.
        /// </summary>
        public event SavingRequestEventHandler SavingRequestEvent;
        internal void SavingRequestEvent_RaiseEvent(bool AnalysesExecuted)
        {
            if (SavingRequestEvent != null)
            {
                SavingRequestEvent(AnalysesExecuted);
            }
        }
        public delegate void LogAnalysisEventHandler(string Val);
        public event LogAnalysisEventHandler LogAnalysisEvent;
        /// <summary>
        /// With no subscriber the text goes to Logger.OutLog, so banner and status lines are still
        /// recorded.
        /// </summary>
        internal void LogAnalysisEvent_RaiseEvent(string Val)
        {
            if (LogAnalysisEvent != null)
                LogAnalysisEvent(Val);
            else
                Logger.OutLog(Val);
        }
        public delegate void ProgressAnalysisEventHandler(double Val);
        public event ProgressAnalysisEventHandler ProgressAnalysisEvent;
        internal void ProgressAnalysisEvent_RaiseEvent(double Val)
        {
            // Rounds to two decimals, with midpoints going to the even value: 0.12345 gives
            // 12.345, then 12, then 0.12; a later 0.1249 also gives 0.12 and is not raised again.
            Val = Math.Round(Val * 100) / 100;
            if (Val != progressValPrevious)
            {
                if (ProgressAnalysisEvent != null)
                {
                    ProgressAnalysisEvent(Val);
                }
            }
            // Stored even when nothing was raised, so a value that repeats after a period with no
            // subscriber is still dropped.
            progressValPrevious = Val;
        }
        public delegate void NewAnalysisEventHandler(string name);
        public event NewAnalysisEventHandler NewAnalysisEvent;
        /// <summary>
        /// Raised with the analysis name when a combination starts or is refused, and with an empty
        /// string once the whole run is over.
        /// </summary>
        internal void NewAnalysisEvent_RaiseEvent(string name)
        {
            if (NewAnalysisEvent != null)
            {
                NewAnalysisEvent(name);
            }
        }
        //Dinamica Modale
        public delegate void NewModeAnalysisEventHandler(int AnKey, int Combination, int mode);
        public event NewModeAnalysisEventHandler NewModeAnalysisEvent;
        internal void NewModeAnalysisEvent_RaiseEvent(int AnKey, int Combination, int mode)
        {
            if (NewModeAnalysisEvent != null)
            {
                NewModeAnalysisEvent(AnKey, Combination, mode);
            }
        }
        //Analisi Statica
        public delegate void NewGraphStaticAnalysisEventHandler(int AnKey, int Combination, string Val, DirectionEnum Dir, AnalysisMethodEnum Method);
        public event NewGraphStaticAnalysisEventHandler NewGraphStaticAnalysisEvent;
        /// <summary>
        /// Opens a static-analysis graph; the point values arrive later through
        /// ValueGraphStaticAnalysisEvent.
        /// </summary>
        internal void NewGraphStaticAnalysisEvent_RaiseEvent(int AnKey, int Combination, string Val, DirectionEnum Dir, AnalysisMethodEnum Method)
        {
            if (NewGraphStaticAnalysisEvent != null)
            {
                NewGraphStaticAnalysisEvent(AnKey, Combination, Val, Dir, Method);
            }
        }
        public delegate void ValueGraphStaticAnalysisEventHandler(int step, double Time, double[] Val, DirectionEnum Dir);
        public event ValueGraphStaticAnalysisEventHandler ValueGraphStaticAnalysisEvent;
        /// <summary>
        /// Fed by AddValueGraphStaticAnalysis with the displacement of each point relative to its
        /// reference.
        /// </summary>
        internal void ValueGraphStaticAnalysisEvent_RaiseEvent(int step, double Time, double[] array, DirectionEnum Dir)
        {
            if (ValueGraphStaticAnalysisEvent != null)
            {
                ValueGraphStaticAnalysisEvent(step, Time, array, Dir);
            }
        }
        //Analisi Dinamica
        public delegate void NewGraphDynamicAnalysisEventHandler(int AnKey, int Combination, string Name);
        public event NewGraphDynamicAnalysisEventHandler NewGraphDynamicAnalysisEvent;
        internal void NewGraphDynamicAnalysisEvent_RaiseEvent(int AnKey, int Combination, string Name)
        {
            if (NewGraphDynamicAnalysisEvent != null)
            {
                NewGraphDynamicAnalysisEvent(AnKey, Combination, Name);
            }
        }
        public delegate void ValueGraphDynamicAnalysisEventHandler(int step, double Time, double Ux, double Uy, double Uz, double Fx, double Fy, double Fz);
        public event ValueGraphDynamicAnalysisEventHandler ValueGraphDynamicAnalysisEvent;
        /// <summary>
        /// Fed by AddValueGraphDynamicAnalysis with master-point displacement and reaction
        /// increments along x, y and z.
        /// </summary>
        internal void ValueGraphDynamicAnalysisEvent_RaiseEvent(int step, double Time, double Ux, double Uy, double Uz, double Fx, double Fy, double Fz)
        {
            if (ValueGraphDynamicAnalysisEvent != null)
            {
                ValueGraphDynamicAnalysisEvent(step, Time, Ux, Uy, Uz, Fx, Fy, Fz);
            }
        }
        //Graph Error
        public delegate void NewGraphErrorEventHandler(string Val, double[] DOF, double[] ErrorDOF);
        public event NewGraphErrorEventHandler NewGraphErrorEvent;
        /// <summary>
        /// Raised by NewGraphError at iteration 0 with the shared DOF arrays themselves, so a
        /// subscriber that keeps them sees the values SetErrorDof writes later.
        /// </summary>
        internal void NewGraphErrorEvent_RaiseEvent(string Val, double[] DOF, double[] ErrorDOF)
        {
            if (NewGraphErrorEvent != null)
            {
                NewGraphErrorEvent(Val, DOF, ErrorDOF);
            }
        }
        public delegate void ValueGraphErrorEventHandler(double ValX, double ValY, double[] DOF, double[] ErrorDOF);
        public event ValueGraphErrorEventHandler ValueGraphErrorEvent;
        internal void ValueGraphErrorEvent_RaiseEvent(double ValX, double ValY, double[] DOF, double[] ErrorDOF)
        {
            if (ValueGraphErrorEvent != null)
            {
                ValueGraphErrorEvent(ValX, ValY, DOF, ErrorDOF);
            }
        }

        #endregion //Definition

        /// <summary>
        /// Subscribed to dbOutputManager; unlike ProgressAnalysisEvent_RaiseEvent it passes the
        /// value through unrounded and does not update progressValPrevious.
        /// </summary>
        private void _ProgressAnalysisEvent(double sender)
        {
            if (ProgressAnalysisEvent != null)
                ProgressAnalysisEvent(sender);
        }

        /// <summary>
        /// Subscribed to dbOutputManager; unlike LogAnalysisEvent_RaiseEvent it has no Logger
        /// fallback, so text is dropped when nobody listens.
        /// </summary>
        private void _LogAnalysisEvent(string sender)
        {
            if (LogAnalysisEvent != null)
                LogAnalysisEvent(sender);
        }

        /// <summary>
        /// Does nothing unless one of the two graph flags is on. The DOF arrays are refreshed only
        /// under ShowGraphErrorDof; with ShowGraphError alone they are passed as they stand and may
        /// be null. Iteration 0 opens a new graph before its first point, so a convergence loop
        /// that starts at 0 gets one graph per solve with the points (iteration, e).
        /// </summary>
        internal void NewGraphError(string AnalysisName, double iteration, double e)
        {
            if (DefaultValues.ShowGraphError || DefaultValues.ShowGraphErrorDof)
            {
                if (DefaultValues.ShowGraphErrorDof)
                {
                    SetErrorDof(iteration);
                }
                if (iteration == 0)
                {
                    NewGraphErrorEvent_RaiseEvent(AnalysisName, DOF, ErrorDOF);
                }
                ValueGraphErrorEvent_RaiseEvent((double)iteration, e, DOF, ErrorDOF);
            }
        }

        /// <summary>
        /// Starts SetErrorDof on a new thread and returns without waiting; because both paths take
        /// oLock, a NewGraphError call made meanwhile waits until the reset is done.
        /// </summary>
        public void InitErrorDof()
        {
            Thread thread = new Thread(SetErrorDofThread);
            thread.Start();
        }

        private void SetErrorDofThread()
        {
            if (DefaultValues.ShowGraphErrorDof)
            {
                SetErrorDof();
            }
        }

        /// <summary>
        /// Updates the per-DOF error arrays from the right-hand side of LS. The arrays are
        /// reallocated only when missing or shorter than Gdl, so an array left longer by an earlier
        /// model is kept. At iteration 0 ErrorDOFinitial takes |b_i|. At later iterations the
        /// running maximum only grows, and ErrorDOF becomes b_i divided by it, which is at most 1.
        /// </summary>
        private void SetErrorDof(double iteration = 0)
        {
            lock (oLock)
            {
                // DOF entries are the numbers i+1, so index 0 is plotted as DOF 1.
                if ((DOF == null) || (DOF.Length < Gdl))
                {
                    DOF = new double[Gdl];
                    // RunAsParallel decides from the DOF count whether to use Parallel.For; both
                    // branches write the same values.
                    if (!DefaultValues.RunAsParallel(Gdl))
                    {
                        for (int i = 0; i < Gdl; i++)
                        {
                            DOF[i] = i + 1;
                        }
                    }
                    else
                    {
                        Parallel.For(0, Gdl, (i) =>
                        {
                            DOF[i] = i + 1;
                        });
                    }
                }
                if ((ErrorDOFinitial == null) || (ErrorDOFinitial.Length < Gdl))
                {
                    ErrorDOFinitial = new double[Gdl];
                }
                if ((ErrorDOF == null) || (ErrorDOF.Length < Gdl))
                {
                    ErrorDOF = new double[Gdl];
                }
                // Iteration 0 starts a new reference and clears the fallback divisor, so the next
                // later iteration recomputes it from these values.
                if (iteration == 0)
                {
                    if (!DefaultValues.RunAsParallel(Gdl))
                    {
                        for (int i = 0; i < Gdl; i++)
                        {
                            ErrorDOF[i] = 1;
                            ErrorDOFinitial[i] = Math.Abs(LS.GetB(i));
                        }
                    }
                    else
                    {
                        Parallel.For(0, Gdl, (i) =>
                        {
                            ErrorDOFinitial[i] = ErrorDOF[i] = Math.Abs(LS.GetB(i));
                        });
                    }
                    maxErrorDOFinitial = 0;
                }
                else
                {
                    if (maxErrorDOFinitial == 0)
                    {
                        // Computed once per reset, from the whole ErrorDOFinitial array as it
                        // stands then, including any entries past Gdl.
                        maxErrorDOFinitial = ErrorDOFinitial.Max();
                    }
                    if (!DefaultValues.RunAsParallel(Gdl))
                    {
                        for (int i = 0; i < Gdl; i++)
                        {
                            double b = Math.Abs(LS.GetB(i));
                            ErrorDOFinitial[i] = Math.Max(ErrorDOFinitial[i], b);
                            // Example: reference 4 and b=2 give 0.5; b=6 raises the reference to 6
                            // and gives 1. A zero reference means b is 0 too, so the result is 0
                            // divided by the fallback, and 0/0 gives NaN when every reference
                            // entry is zero.
                            ErrorDOF[i] = ErrorDOFinitial[i] == 0 ? b / maxErrorDOFinitial : b / ErrorDOFinitial[i];
                        }
                    }
                    else
                    {
                        Parallel.For(0, Gdl, (i) =>
                        {
                            var b = Math.Abs(LS.GetB(i));
                            ErrorDOFinitial[i] = Math.Max(ErrorDOFinitial[i], b);
                            ErrorDOF[i] = ErrorDOFinitial[i] == 0 ? b / maxErrorDOFinitial : b / ErrorDOFinitial[i];
                        });
                    }
                }
            }
        }

        #endregion //Event



        #endregion //Methods



        #region Properties

        /// <summary>
        /// True while either stop flag is set.
        /// </summary>
        public bool toStop { get { return stop || stopAndContinue; } }

        /// <summary>
        /// Reads and writes the model's DOF count directly; it throws while model is still null.
        /// </summary>
        public int Gdl
        {
            get { return model.GDL; }
            set { model.GDL = value; }
        }

        internal int IndexFactK { get { return _indexFactK; } set { _indexFactK = value; } }

        internal LinearSystem LS { get { return _LS; } set { _LS = value; } }

        public double MaxU { get { return _maxU; } set { _maxU = value; } }

        public int ElemMaxUKey { get { return _elemMaxUKey; } set { _elemMaxUKey = value; } }

        public ElementTypeEnum ElemMaxUType { get { return _elemMaxUType; } set { _elemMaxUType = value; } }

        #endregion //Properties

        /// <summary>
        /// Drops only the linear system and the two vectors; the model, the error arrays and the
        /// database are left alone. The class declares no interface, so this runs only when called
        /// by name.
        /// </summary>
        public void Dispose()
        {
            _LS = null;
            U = null;
            V = null;
        }

        /// <summary>
        /// Runs every pending analysis and load combination of the model, then reports a summary.
        /// The model passed in is stored in the field used by Gdl.
        /// </summary>
        public void RunAnalyses(ref Model model)
        {
            Analysis An;
            this.model = model;
            // Banner lines go through the raise method, so they reach Logger.OutLog when no one
            // subscribes.
            LogAnalysisEvent_RaiseEvent("###################################### ");
            LogAnalysisEvent_RaiseEvent(" ");
            LogAnalysisEvent_RaiseEvent("             H I S T R A ");
            LogAnalysisEvent_RaiseEvent("    Historical Structures Analysis");
            LogAnalysisEvent_RaiseEvent(" ");
            LogAnalysisEvent_RaiseEvent(" Developed by A.Rossi, C.Verdi");
            LogAnalysisEvent_RaiseEvent("              E.Bianchi, G.Neri");
            LogAnalysisEvent_RaiseEvent(" ");
            LogAnalysisEvent_RaiseEvent("###################################### ");
            LogAnalysisEvent_RaiseEvent(" ");
            MainPartition mainPartition = null;
            DateTime initial = DateTime.Now;
            DateTime start;
            TimeSpan measure;
            //Initialization
            DatabaseManager.Init(MVCManager.GetDBresults(model.UserFilePathAndName));
            // The results database is derived from the model file path; it is opened here and
            // closed as the last step of this method.
            DatabaseManager.database.Open();
            // ModelManager's events are routed through this instance's raise methods, so its
            // messages get the same Logger fallback and progress rounding.
            ModelManager.ProgressAnalysisEvent += new ModelManager.ProgressAnalysisEventHandler(ModelManager_ProgressAnalysisEvent);
            ModelManager.LogAnalysisEvent += new ModelManager.LogAnalysisEventHandler(ModelManager_LogAnalysisEvent);
            _LS = new LinearSystem();
            //Run Analyses
            SortedList<int, Analysis> memAn = model.Collections.Analyses;
            // memAn is the full analysis collection and stays intact for restart lookups; modelAn
            // is the to-do list, which loses each analysis once all its combinations have run.
            SortedList<int, Analysis> modelAn = model.Collections.GetAnalysisForSolver();
            // These states drive which combinations run and are also what the final summary
            // counts.
            List<AnalysisState> states = model.Collections.GetAnalysisStateForSolver();
            // True when at least one pending analysis is nonlinear dynamic; PrepareModel_Nuovo
            // receives this flag.
            bool isThereNLADAonModel = modelAn.Values.Where(an => an.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear).Count() > 0;
            ModelManager.PrepareModel_Nuovo(this, model, isThereNLADAonModel, mainPartition);
            int numAnStep;
            int i = 0;
            int key = 0;
            int lastModelAnCount = 0;
            // Each pass walks modelAn once. Another pass is needed because an analysis that
            // restarts from one still in the list is skipped until that one has run. Example: B
            // restarts from A and comes first; pass one skips B, runs A and removes it; pass two
            // runs B. A pass that removes nothing ends the loop.
            while (modelAn.Count > 0)
            {
                i = 0;
                if (lastModelAnCount == modelAn.Count)
                {
                    break;
                }
                lastModelAnCount = modelAn.Count;
                // Removing the current key shifts later entries down by one, so the entry after it
                // is not visited in this pass; the next pass of the outer loop reaches it.
                for (; i < modelAn.Count; i++)
                {
                    //modelAn is different from memModel each times that a load case with stage load is deleted
                    key = modelAn.Keys[i];
                    An = modelAn[key];
                    numAnStep = 0;
                    //Verifica se l'analisi è già stata eseguita
                    List<AnalysisState> combinationsToExeute = CombinationsToExeute(states, An);
                    // Each state whose Key matches this analysis is one combination to run;
                    // numAnStep counts how many of them really run.
                    foreach (AnalysisState combo in combinationsToExeute)
                    {
                        int Combination = combo.Combination;
                        string nameAn = An.GetName(model.Collections.LoadCombinations, Combination);//estrae la condizione di carico dalla combinazione della analisi
                        //Restart
                        if (An.InitialAnalysisKey > 0)
                        {
                            Analysis RestartFromAn = memAn[An.InitialAnalysisKey];
                            // If the source analysis has no state for the stored combination key,
                            // its first state is used, and that choice is written back onto the
                            // analysis.
                            An.InitialCombinationAnalysisKey = RestartFromAn.States.ContainsKey(An.InitialCombinationAnalysisKey) ? An.InitialCombinationAnalysisKey : RestartFromAn.States.First().Key;
                            var nameRestart_From = RestartFromAn.GetName(model.Collections.LoadCombinations, An.InitialCombinationAnalysisKey);
                            var RestartFromAnState = RestartFromAn.States[An.InitialCombinationAnalysisKey].State;
                            // A source executed but not completed is accepted only when
                            // IsRestartExecutedNotCompleted is set; otherwise this combination is
                            // skipped and the analysis stays in modelAn.
                            if (RestartFromAnState == AnalysisStateEnum.ExecutedNotCompleted)
                            {
                                if (!An.IsRestartExecutedNotCompleted)
                                {
                                    NewAnalysisEvent_RaiseEvent(nameAn);
                                    LogAnalysisEvent_RaiseEvent("Unable to start the analysis " + nameAn);
                                    LogAnalysisEvent_RaiseEvent("because it restart from the analysis " + nameRestart_From + " which is executed and not completed. ");
                                    LogAnalysisEvent_RaiseEvent("Anyway, if you want to run it, select 'Start also if previous analysis is not completed'");
                                    LogAnalysisEvent_RaiseEvent("in 'Analysis definition window'.");
                                    continue;
                                }
                            }
                            else if (RestartFromAnState != AnalysisStateEnum.ExecutedCompleted)
                            {
                                // If the source is in any other unfinished state but still queued,
                                // this combination waits for a later pass without a message.
                                // Otherwise the source will not run in this call, so the analysis
                                // is reported and taken out of modelAn by matching its value.
                                if (modelAn.Values.Contains(RestartFromAn))
                                {
                                    continue;
                                }
                                NewAnalysisEvent_RaiseEvent(nameAn);
                                LogAnalysisEvent_RaiseEvent(string.Format("Unable to start analysis {0}", nameAn));
                                LogAnalysisEvent_RaiseEvent(string.Format("because it restart from the analysis {0}", RestartFromAn.Name));
                                LogAnalysisEvent_RaiseEvent(string.Format("which state is {0}", RestartFromAn.States[An.InitialCombinationAnalysisKey].State));
                                var m = modelAn.Where(o => o.Value == An);
                                if (m.Count() > 0)
                                {
                                    modelAn.Remove(m.First().Key);
                                }
                                continue;
                            }
                        }
                        // After a stop, each remaining combination is marked to be executed and
                        // not counted, so its analysis stays in modelAn and the next pass ends the
                        // loop.
                        if (stop)
                        {
                            An.States[Combination].State = AnalysisStateEnum.NotExecutedToBeExecute;
                        }
                        else
                        {
                            //inizio analisi
                            using (DatabaseManager.database.Lock())
                            {
                                // The database lock is held for the whole analysis, from the clear
                                // of old results to the timing line.
                                start = DateTime.Now;
                                LogAnalysisEvent_RaiseEvent(" ");
                                LogAnalysisEvent_RaiseEvent("#######################################################");
                                NewAnalysisEvent_RaiseEvent(nameAn);
                                LogAnalysisEvent_RaiseEvent("Start analysis: " + nameAn);
                                ProgressAnalysisEvent_RaiseEvent(0);
                                // Removing before adding keeps exactly one subscription across
                                // combinations, since delegates for the same method on the same
                                // instance compare equal.
                                dbOutputManager.LogAnalysisEvent -= new dbOutputManager.LogAnalysisEventHandler(_LogAnalysisEvent);
                                dbOutputManager.LogAnalysisEvent += new dbOutputManager.LogAnalysisEventHandler(_LogAnalysisEvent);
                                dbOutputManager.ProgressAnalysisEvent -= new dbOutputManager.ProgressAnalysisEventHandler(_ProgressAnalysisEvent);
                                dbOutputManager.ProgressAnalysisEvent += new dbOutputManager.ProgressAnalysisEventHandler(_ProgressAnalysisEvent);
                                // Results stored earlier for this analysis and combination are
                                // deleted before it runs again.
                                DatabaseManager.database.Clear(An.Key, Combination);
                                ModelManager.PrepareModelForAnalysis(this, ref model.Collections, An, Combination, mainPartition);
                                if (IndexFactK == 0)
                                {
                                    LogAnalysisEvent_RaiseEvent("Start analysis");
                                    ExecuteAnalysis(ref model.Collections, An, Combination);
                                }
                                else
                                {
                                    LogAnalysisEvent_RaiseEvent("Labile structure");
                                    double diagonal;
                                    var dof = 0;
                                    // The loop scans the stiffness diagonal for the first zero
                                    // entry. After the loop, dof is one past the index checked
                                    // last, which makes it the 1-based dof number. Example: with a
                                    // zero at index 2, dof ends at 3 and "3 dof" is logged.
                                    do
                                    {
                                        diagonal = LS.ReadK(dof, dof);
                                        dof++;
                                    } while (diagonal != 0 && dof < LS.N);
                                    // If no diagonal entry was zero, dof is pushed to N+1 so that
                                    // the report below is skipped. Example: with N=5 and no zero,
                                    // dof goes from 5 to 6.
                                    if (dof == LS.N && diagonal != 0)
                                    {
                                        dof++;
                                    }
                                    // Only when a zero diagonal was found; FindElementsByGDL gets
                                    // the one-based DOF number.
                                    if (dof <= LS.N)
                                    {
                                        LogAnalysisEvent_RaiseEvent("Zero stiffness value at " + dof + " dof");
                                        foreach (var e in model.Collections.FindElementsByGDL(dof))
                                        {
                                            // A node element is reported under the name of the
                                            // node found by its NodeKey, not under its own name.
                                            if (e is NodeC)
                                            {
                                                LogAnalysisEvent_RaiseEvent(string.Format("Check element: {0}", model.Collections.Nodes[((NodeC)e).NodeKey].GetName()));
                                            }
                                            else
                                            {
                                                LogAnalysisEvent_RaiseEvent(string.Format("Check element: {0}", e.GetName()));
                                            }
                                        }
                                    }
                                    // A labile combination is left to be executed, with an unknown
                                    // non-convergence exit and the reason as text.
                                    An.States[Combination].State = AnalysisStateEnum.NotExecutedToBeExecute;
                                    An.States[Combination].Exit = AnalysisStateExitEnum.NotConvergedUnknown;
                                    An.States[Combination].ExitDescription = "Labile structure";
                                }
                                // The timing line is logged for solved and labile combinations
                                // alike, and both are counted in numAnStep after it.
                                measure = DateTime.Now.Subtract(start);
                                LogAnalysisEvent_RaiseEvent(string.Format("Analysis [{0}] analyzed in {1} h, {2} min, {3} sec", nameAn, measure.Hours, measure.Minutes, measure.Seconds));
                                //fine analisi
                                numAnStep++;
                            }
                        }
                    }
                    // The analysis leaves the queue only when every one of its combinations went
                    // through the locked block; a skipped or stopped combination keeps it for
                    // another pass.
                    if (numAnStep == combinationsToExeute.Count)
                    {
                        modelAn.Remove(key);
                    }
                }
            }
            // An empty name tells subscribers that no analysis is running any more.
            NewAnalysisEvent_RaiseEvent("");
            // Clears the system and releases the error arrays; the next SetErrorDof allocates them
            // again at the current Gdl.
            _LS.Clear();
            DOF = null;
            ErrorDOF = null;
            int nSuccess = 0;
            int nFailed = 0;
            int nFailedExecuted = 0;
            // ExecutedNotCompleted and ExecutedCompleted are counted apart; every other state
            // counts as not executed.
            foreach (AnalysisState state in states)
            {
                if (state.State == AnalysisStateEnum.ExecutedNotCompleted)
                {
                    nFailedExecuted++;
                }
                else if (state.State == AnalysisStateEnum.ExecutedCompleted)
                {
                    nSuccess++;
                }
                else
                {
                    nFailed++;
                }
            }
            measure = DateTime.Now.Subtract(initial);
            LogAnalysisEvent_RaiseEvent("Number of the analyses: " + (nSuccess + nFailedExecuted + nFailed).ToString());
            LogAnalysisEvent_RaiseEvent("Analyses executed and completed: " + nSuccess.ToString());
            LogAnalysisEvent_RaiseEvent("Analyses executed but not completed: " + nFailedExecuted.ToString());
            LogAnalysisEvent_RaiseEvent("Analyses not executed: " + nFailed.ToString());
            LogAnalysisEvent_RaiseEvent("Solution Time: " + measure.Hours + " h, " + measure.Minutes + " min, " + measure.Seconds + " sec");
            // Reused as the number of executed states. Example: 2 completed, 1 not completed and 3
            // not executed give a total of 6 and a saving request with true.
            numAnStep = nSuccess + nFailedExecuted;
            SavingRequestEvent_RaiseEvent(numAnStep > 0);

            DatabaseManager.database.Close();
        }

        private void ModelManager_LogAnalysisEvent(string Val)
        {
            LogAnalysisEvent_RaiseEvent(Val);
        }

        private void ModelManager_ProgressAnalysisEvent(double Val)
        {
            ProgressAnalysisEvent_RaiseEvent(Val);
        }

        /// <summary>
        /// Keeps the states whose Key equals the analysis key, in their original order, as a new
        /// list.
        /// </summary>
        private List<AnalysisState> CombinationsToExeute(List<AnalysisState> states, Analysis An)
        {
            return states.Cast<AnalysisState>().Where(x => x.Key == An.Key).ToList();
        }

        /// <summary>
        /// Builds a fresh procedure object for each call and connects it to this instance's raise
        /// methods, so its messages get the Logger fallback and rounding. Linear and nonlinear
        /// variants share one procedure. Types with no case run nothing and leave the state as it
        /// is.
        /// </summary>
        private void ExecuteAnalysis(ref ModelLibrary.Collections _collections, Analysis an, int Combination)
        {
            stopAndContinue = false;

            switch (an.AnalysisTypeEnum)
            {
                case TypeAnalysisEnum.DynamicLinear:
                case TypeAnalysisEnum.DynamicNonLinear:
                    {
                        DynamicNonLinearAnalysis dynamicAnalysis = new DynamicNonLinearAnalysis();
                        dynamicAnalysis.LogAnalysisEvent += new AnalysisProcedure.DynamicNonLinearAnalysis.LogAnalysisEventHandler(LogAnalysisEvent_RaiseEvent);
                        dynamicAnalysis.ProgressAnalysisEvent += new AnalysisProcedure.DynamicNonLinearAnalysis.ProgressAnalysisEventHandler(ProgressAnalysisEvent_RaiseEvent);
                        dynamicAnalysis.Execute(this, _LS, ref _collections, an, Combination);
                        break;
                    }
                case TypeAnalysisEnum.StaticNonLinear:
                case TypeAnalysisEnum.StaticLinear:
                    {
                        StaticNonLinearAnalysis staticAnalysis = new StaticNonLinearAnalysis();
                        staticAnalysis.LogAnalysisEvent += new AnalysisProcedure.StaticNonLinearAnalysis.LogAnalysisEventHandler(LogAnalysisEvent_RaiseEvent);
                        staticAnalysis.ProgressAnalysisEvent += new AnalysisProcedure.StaticNonLinearAnalysis.ProgressAnalysisEventHandler(ProgressAnalysisEvent_RaiseEvent);
                        // The static procedure receives the field by reference, so it can replace
                        // the linear system this instance uses afterwards.
                        staticAnalysis.Execute(this, ref _LS, ref _collections, an, Combination);
                        break;
                    }
                case TypeAnalysisEnum.Modal:
                    {
                        ModalAnalysis modalAnalysis = new ModalAnalysis();
                        modalAnalysis.LogAnalysisEvent += new AnalysisProcedure.ModalAnalysis.LogAnalysisEventHandler(LogAnalysisEvent_RaiseEvent);
                        modalAnalysis.ProgressAnalysisEvent += new AnalysisProcedure.ModalAnalysis.ProgressAnalysisEventHandler(ProgressAnalysisEvent_RaiseEvent);
                        modalAnalysis.Execute(this, LS, _collections, an, Combination);
                        break;
                    }

                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Sends each point's displacement from its reference, taken item by item over
        /// point.Length, so point0 must be at least that long. Example: point {5, 2} and point0 {1,
        /// 2} send {4, 0}. The direction comes from the analysis.
        /// </summary>
        internal void AddValueGraphStaticAnalysis(ModelLibrary.Collections Collections, Analysis an, double[] point, double[] point0, int idDofMaxDispl, int step, double Time)
        {
            double[] U = new double[point.Length];
            for (int i = 0; i < point.Length; i++)
            {
                U[i] = point[i] - point0[i];
            }
            ValueGraphStaticAnalysisEvent_RaiseEvent(step, Time, U, an.GetDirectionEnum());
        }

        /// <summary>
        /// Sends the increments of the master point's x, y, z displacements and of the reaction sum
        /// against the references Uo and Fo. Example: U x = 3, Uo x = 1 sends 2.
        /// </summary>
        internal void AddValueGraphDynamicAnalysis(ModelLibrary.Collections Collections, Analysis an, double Time, double[] Uo, double[] Fo, ReactionSum rs, int step)
        {
            GetValueGraphAnalysis(Collections, an, rs, out double[] U, out double[] F);
            double[] dU = new double[3];
            double[] dF = new double[3];
            for (int i = 0; i < 3; i++)
            {
                dU[i] = U[i] - Uo[i];
                dF[i] = F[i] - Fo[i];
            }
            ValueGraphDynamicAnalysisEvent_RaiseEvent(step, Time, dU[0], dU[1], dU[2], dF[0], dF[1], dF[2]);
            dU = null;
            dF = null;
        }

        /// <summary>
        /// Returns the reaction sum projected on the analysis direction, followed by displacements.
        /// Example: R = (10, 0, 5) and direction (1, 0, 0) give 10. With the master point in the
        /// model, one projected displacement follows for each active model point; otherwise |U| at
        /// idDofMaxDispl follows when that index is not negative; otherwise {0, 0} comes back with
        /// displ at 0.
        /// </summary>
        internal double[] GetValueGraphAnalysis(ModelLibrary.Collections Collections, Analysis an, int idDofMaxDispl, ReactionSum rs, out double displ)
        {
            Microsoft.Xna.Framework.Vector3 v = an.GetDirection();
            displ = 0;
            if (Collections.ModelPoints.Collection.ContainsKey(an.MasterPoint))
            {
                // One slot for the force plus one for each active model point, filled in the same
                // order as the loop below.
                double[] f = new double[an.ActiveModelPoints.Where(x => x.Value).Count() + 1];
                var i = 0;
                f[i++] = rs.R[0] * v.X + rs.R[1] * v.Y + rs.R[2] * v.Z;
                foreach (var mp in an.ActiveModelPoints.Where(x => x.Value))
                {
                    var p = Collections.ModelPoints.Get(mp.Key) as ModelPoint;
                    f[i++] = p.U[0] * v.X + p.U[1] * v.Y + p.U[2] * v.Z;
                    // A positive master key makes displ that point's own signed value; otherwise
                    // displ is the largest absolute value among the active points.
                    if (an.MasterPoint > 0)
                    {
                        if (p.Key == an.MasterPoint)
                        {
                            displ = f[i - 1];
                        }
                    }
                    else
                    {
                        displ = Math.Max(displ, Math.Abs(f[i - 1]));
                    }
                }
                return f;
            }
            else if (idDofMaxDispl >= 0)
            {
                displ = Math.Abs(U.Get(idDofMaxDispl));
                return new double[] { rs.R[0] * v.X + rs.R[1] * v.Y + rs.R[2] * v.Z, displ };
            }
            return new double[] { 0, 0 };
        }

        /// <summary>
        /// Copies the first three displacement components of the master point and of the reaction
        /// sum. Unlike the other overload it does not check that the master point exists in the
        /// collection.
        /// </summary>
        internal void GetValueGraphAnalysis(ModelLibrary.Collections Collections, Analysis an, ReactionSum rs, out double[] U, out double[] F)
        {
            ModelPoint mp = Collections.ModelPoints.Get(an.MasterPoint) as ModelPoint;
            U = new double[] { mp.U[0], mp.U[1], mp.U[2] };
            F = new double[] { rs.R[0], rs.R[1], rs.R[2] };
        }

        /// <summary>
        /// Counts how many state entries one step would store. Example with the flag off: 3 quads,
        /// 2 vertices, 1 frame with 2 sections, no interfaces and 1 truss give 3 + 2 + (1 + 2) + 2
        /// = 10.
        /// </summary>
        private int GetNumStateForStep(ModelLibrary.Collections Collections)
        {
            int numStateF = 0;
            numStateF += Collections.Quads.Count;
            // With SaveAllSpringStatus each quad counts twice, and interfaces and frame sections
            // add their spring or fiber entries.
            if (DefaultValues.SaveAllSpringStatus)
            {
                numStateF += Collections.Quads.Count;
            }
            numStateF += Collections.Vertices.Count;
            foreach (Objects.Interface interf in Collections.Interfaces.Collection.Values)
            {
                numStateF++;
                if (DefaultValues.SaveAllSpringStatus)
                {
                    numStateF += interf.Trasv_1.Count;
                    if (interf.Trasv_2 != null)
                    {
                        numStateF += interf.Trasv_2.Count;
                    }
                    numStateF += interf.Slid.Count;
                    numStateF += interf.SlidOutPlan.Count;
                }
            }
            // Each frame counts once, plus one per section; elastic sections add nothing more even
            // when the flag is on.
            foreach (Frame f in Collections.Frames.Collection.Values)
            {
                numStateF++;
                numStateF += f.NSections;
                if (DefaultValues.SaveAllSpringStatus)
                {
                    for (int i = 0; i < f.NSections; i++)
                    {
                        Objects.Section.FrameSection fs = Collections.FrameSections.Get(f.SectionKeys[i]) as Objects.Section.FrameSection;
                        switch (fs.FrameSectionType)
                        {
                            case FrameSectionTypeEnum.Elastic:
                                break;
                            case FrameSectionTypeEnum.Plastic:
                                numStateF += ((Objects.Section.PlasticFrameSection)fs).Springs.Length;
                                break;
                            case FrameSectionTypeEnum.Fiber:
                                numStateF += ((Objects.Section.FiberFrameSection)fs).FiberX.Count;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            // Each truss adds two entries whatever the flag.
            numStateF += Collections.Truss.Count * 2;
            return numStateF;
        }

    }
}
