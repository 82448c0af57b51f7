/*
 * Reads stored analysis results from the database and applies them to the elements of the model
 * returned by Model.GetIstance().Collections. It also returns per-step result series for charts.
 * GetObjectStatus is the main path. For the Bradevia solver it only raises a request event. For
 * any other solver it runs the element loaders in a fixed order; each reads one table filtered by
 * analysis key, combination and step and attaches every row to the element with the row's
 * ParentKey. Spring rows are matched to live Spring objects through parent type, purpose and
 * index. The static Umax, _U and _V are shared by all of these methods, and InitDynamicVectors
 * must run before a solver-driven load fills the dynamic vectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using ModelLibrary;
using Objects;
using Objects.Analyses;
using Objects.ElementStates;
using Objects.Section;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;

namespace DBModelManager
{
    /// <summary>
    /// Every member is static. Umax is reset by each GetObjectStatus call and raised by every
    /// element loader, so it always describes the most recent load. _U and _V keep whatever vectors
    /// InitDynamicVectors last received.
    /// </summary>
    public static class dbOutputManager
    {
        #region Public Events

        /// <summary>
        /// Delegato per evento "LogAnalysisEvent"
        /// <param name="val">Testo Log</param>
        /// </summary>
        public delegate void LogAnalysisEventHandler(string val);

        /// <summary>
        /// Delegato per evento "ProgressAnalysisEvent"
        /// <param name="val">Progress value [0,1]</param>
        /// </summary>
        public delegate void ProgressAnalysisEventHandler(double val);

        /// <summary>
        /// Delegato per evento "EndTaskEvent"
        /// </summary>
        public delegate void EndTaskEventHandler();

        /// <summary>
        /// Delegato per evento "GetObjectStatusRequestEvent"
        /// </summary>
        /// <param name="AnalysisKey"></param>
        /// <param name="Combination"></param>
        /// <param name="Step"></param>
        /// <param name="ResponseType"></param>
        /// <param name="showWaitBar"></param>
        /// <param name="envelope"></param>
        public delegate void GetObjectStatusRequestEventHandler(int AnalysisKey,
                                                                int Combination,
                                                                int Step,
                                                                ResponseTypeEnum ResponseType,
                                                                bool showWaitBar,
                                                                bool envelope);

        /// <summary>
        /// Delegato per evento "LoadResultsBradeviaAnalysisRequestEvent"
        /// </summary>
        /// <param name="AnalysisKey"></param>
        /// <param name="Combination"></param>
        /// <param name="Step"></param>
        public delegate void LoadResultsBradeviaAnalysisRequestEventHandler(int AnalysisKey,
                                                                                int Combination,
                                                                                int Step);

        #endregion Public Events

        #region Private Fields

        /// <summary>
        /// Null until InitDynamicVectors runs. UpdateDynamicVectorStates then writes the U column
        /// of each DynamicVectorsState row into it at that row's Dof index.
        /// </summary>
        private static MatrixManager.Vector _U;
        /// <summary>
        /// Companion of _U. It receives the V column of the same DynamicVectorsState rows at the
        /// same Dof indices and is likewise null until InitDynamicVectors runs.
        /// </summary>
        private static MatrixManager.Vector _V;

        #endregion Private Fields

        #region Public Fields

        /// <summary>
        /// The umax.
        /// </summary>
        public static double Umax;

        #endregion Public Fields

        #region Public Events

        /// <summary>
        /// Occurs when [log analysis event].
        /// </summary>
        public static event LogAnalysisEventHandler LogAnalysisEvent;

        /// <summary>
        /// Sends a stage name to LogAnalysisEvent subscribers; with no subscriber the text is
        /// dropped. Each element loader calls it once, just before reading its table, so listeners
        /// see which family is being applied.
        /// </summary>
        private static void SendLogOnWindows(string txt)
        {
            if (LogAnalysisEvent != null)
            {
                LogAnalysisEvent(txt);
            }
        }

        /// <summary>
        /// Occurs when [progress analysis event].
        /// </summary>
        public static event ProgressAnalysisEventHandler ProgressAnalysisEvent;

        /// <summary>
        /// Passes a fraction to ProgressAnalysisEvent subscribers. Callers compute it as rows read
        /// so far divided by the element count. It can exceed 1 when a table holds more rows than
        /// the collection has elements.
        /// </summary>
        private static void SendProgress(double val)
        {
            if (ProgressAnalysisEvent != null)
            {
                ProgressAnalysisEvent(val);
            }
        }

        /// <summary>
        /// Occurs when [end task event].
        /// </summary>
        public static event EndTaskEventHandler EndTaskEvent;

        /// <summary>
        /// Occurs when [get object status request event].
        /// </summary>
        public static event GetObjectStatusRequestEventHandler GetObjectStatusRequestEvent;

        /// <summary>
        /// Occurs when [load results bradevia analysis request event].
        /// </summary>
        public static event LoadResultsBradeviaAnalysisRequestEventHandler LoadResultsBradeviaAnalysisRequestEvent;

        /// <summary>
        /// Without a subscriber nothing is loaded for the Bradevia solver, yet the caller still gets
        /// true.
        /// </summary>
        private static void LoadResultsBradeviaAnalysisRequestEvent_RaiseEvent(int AnalysisKey, int Combination, int Step)
        {
            if (LoadResultsBradeviaAnalysisRequestEvent != null)
            {
                LoadResultsBradeviaAnalysisRequestEvent(AnalysisKey, Combination, Step);
            }
        }

        #endregion Public Events

        /// <summary>
        /// Each access reads the collections of the current Model singleton. Results therefore land
        /// in whatever model is loaded when the call runs, not in one captured earlier.
        /// </summary>
        private static Collections _collections
        {
            get { return Model.GetIstance().Collections; }
        }

        #region Public Methods

        /// <summary>
        /// Initializes the dynamic vectors.
        /// </summary>
        /// <param name="U">The u.</param>
        /// <param name="V">The v.</param>
        public static void InitDynamicVectors(ref MatrixManager.Vector U, ref MatrixManager.Vector V)
        {
            // Only the references are stored. Later solver-driven GetObjectStatus calls write into
            // these same vector objects through Set, so the caller sees the loaded dynamic state
            // without any return value.
            _U = U;
            _V = V;
        }

        /// <summary>
        /// Gets the object status request.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="Combination">The combination.</param>
        /// <param name="Step">The step.</param>
        /// <param name="ResponseType">Type of the response.</param>
        /// <param name="showWaitBar">if set to <c>true</c> [show wait bar].</param>
        /// <param name="envelope">if set to <c>true</c> [envelope].</param>
        public static void GetObjectStatusRequest(int AnalysisKey,
                                                  int Combination,
                                                  int Step,
                                                  ResponseTypeEnum ResponseType,
                                                  bool showWaitBar,
                                                  bool envelope)
        {
            // Without a wait bar the load runs at once on the calling thread, with SolverCall
            // passed as false.
            if (!showWaitBar)
            {
                GetObjectStatus(AnalysisKey, Combination, Step, ResponseType, showWaitBar, false, envelope);
            }
            else
            {
                // With a wait bar the request is handed to GetObjectStatusRequestEvent
                // subscribers, and this method then blocks in WindowWaitTaskOperations.Wait. If
                // nobody subscribes, nothing is loaded on this path and only the wait is entered.
                if (GetObjectStatusRequestEvent != null)
                {
                    GetObjectStatusRequestEvent(AnalysisKey, Combination, Step, ResponseType, showWaitBar, envelope);
                }
                WindowWaitTaskOperations.Wait();
            }
        }

        /// <summary>
        /// Gets the status of all elements from the database for a specific analysis combination and step and applies to model element for postproduction.
        /// </summary>
        /// <param name="AnalysisKey">Key of analysis.</param>
        /// <param name="Combination">Key of combination.</param>
        /// <param name="Step">Key of step.</param>
        /// <param name="ResponseType">Type of the response to get.</param>
        /// <param name="showWaitBar">if set to <c>true</c> [show wait bar].</param>
        /// <param name="SolverCall">if set to <c>true</c> [solver call].</param>
        /// <param name="Envelope">if set to <c>true</c> [envelope].</param>
        public static void GetObjectStatus(int AnalysisKey,
                                           int Combination,
                                           int Step,
                                           ResponseTypeEnum ResponseType,
                                           bool showWaitBar,
                                           bool SolverCall,
                                           bool Envelope)
        {
            // Reset before any table is read, so the loaders accumulate the largest absolute
            // displacement of this step only. A Bradevia load reads no table and leaves Umax at
            // zero.
            Umax = 0;
            try
            {

                // For the Bradevia solver, results come through the request event only, and none of
                // the local tables below are read.
                switch (Software.Solver)
                {
                    case SolverEnum.Bradevia:
                        LoadResultsBradeviaAnalysisRequest(AnalysisKey,
                                                          Combination,
                                                          Step);
                        break;

                    default:
                        // Dynamic vectors are loaded only for solver calls. Post-processing loads
                        // skip the DynamicVectorsState table and leave _U and _V as they were.
                        if (SolverCall)
                            UpdateDynamicVectorStates(AnalysisKey,
                        Combination,
                        Step,
                        showWaitBar);

                        // Each loader below has its own try/catch. A failure inside one element
                        // family is logged and ends only that family's loop, and the later
                        // families are still loaded. Quad, fiber and vertex loaders honour the
                        // Envelope flag; most later ones always replace Status.
                        UpdateQuadStates(AnalysisKey,
                                         Combination,
                                         Step,
                                         showWaitBar, Envelope);

                        UpdateFiberStates(AnalysisKey,
                                         Combination,
                                         Step,
                                         showWaitBar, Envelope);

                        UpdateVertexStates(AnalysisKey,
                                           Combination,
                                           Step,
                                           showWaitBar, Envelope);

                        // SolverCall is passed so that stiffness matrices missing from a loaded
                        // interface status are allocated. Envelope selects merging instead of
                        // replacing, as for quads.
                        UpdateInterfaceStates(AnalysisKey,
                                                Combination,
                                                Step,
                                                showWaitBar,
                                                SolverCall, Envelope);

                        UpdateInterfaceStatesMF(AnalysisKey,
                                                Combination,
                                                Step,
                                                showWaitBar,
                                                SolverCall);

                        // NodeC, truss, frame and solid loaders take no Envelope argument and
                        // always replace each element's Status with the stored row.
                        UpdateNodeCStates(AnalysisKey,
                                          Combination,
                                          Step,
                                          showWaitBar);

                        UpdateTrussStates(AnalysisKey,
                                            Combination,
                                            Step,
                                            showWaitBar);

                        UpdateFrameStates(AnalysisKey,
                                          Combination,
                                          Step,
                                          showWaitBar);

                        // Runs after the frame loader. Besides setting each section's Status, it
                        // copies the section's beta factors into the parent Frame, so the Frame
                        // collection must already hold those frames.
                        UpdateFrameSectionStates(AnalysisKey,
                                                 Combination,
                                                 Step,
                                                 showWaitBar);

                        UpdateSolidStates(AnalysisKey,
                                                 Combination,
                                                 Step,
                                                 showWaitBar);

                        // Restraint rows go last among the element families, just before the
                        // optional spring load.
                        UpdateRestraintStates(AnalysisKey,
                                              Combination,
                                              Step,
                                              showWaitBar);

                        // Spring rows are read when the solver needs them (SolverCall), or when
                        // DefaultValues.SaveAllSpringStatus is set and the response type's name
                        // contains neither "Displacem" nor "Frame". For example, with the flag
                        // set, FrameMy skips springs while Stress loads them.
                        if ((DefaultValues.SaveAllSpringStatus && !ResponseType.ToString().Contains("Displacem") &&
                             !ResponseType.ToString().Contains("Frame")) || SolverCall)
                            UpdateSpringStates(AnalysisKey, Combination, Step, Envelope);

                        break;
                }
            }
            catch (Exception e)
            {
                // Any exception not caught by a loader, such as one from the spring table read, is
                // logged here and not rethrown. Callers get no signal that the load was partial.
                EventLoggerAndDebug.Logger.Log(e);
            }
        }

        private static void ProgressEvent(double val)
        {
            SendProgress(val);
        }

        /// <summary>
        /// Gets the push over data from database.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="Combination">The combination.</param>
        /// <param name="ModelPointKey">The model point key.</param>
        /// <param name="dof">The dof.</param>
        /// <param name="U">The u.</param>
        /// <param name="F">The f.</param>
        public static void GetPushOverDataFromDB(int AnalysisKey,
                                                 int Combination,
                                                 int ModelPointKey,
                                                 Vector3 dof,
                                                 out double[] U,
                                                 out double[] F)
        {
            // Both outputs start as null and are then overwritten by the call below. If the
            // displacement read fails both stay null; if only the reaction read fails, U is set
            // and F stays null.
            U = null;
            F = null;

            GetPushOverDataFromDBsqlServer(AnalysisKey,
                                               Combination,
                                               ModelPointKey,
                                               dof,
                                               out U,
                                               out F);
        }

        /// <summary>
        /// Gets the modal values from database.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="IdModo">The identifier modo.</param>
        /// <param name="val">The value.</param>
        public static void GetModalValues(int AnalysisKey,
                                          int IdModo,
                                          out ModalValues val)
        {
            // Always queries combination 1. IdModo is a 1-based position among modes sorted by Wn,
            // and 0 yields an empty ModalValues with Step 0.
            val = GetModalValues(AnalysisKey, 1, IdModo);
        }

        /// <summary>
        /// Gets the modal shape from database.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="IdModo">The identifier modo.</param>
        /// <param name="U">The u.</param>
        public static void GetModalShape(int AnalysisKey,
                                                 int IdModo,
                                                 out MatrixManager.Vector U)
        {
            // U stays null when no ModalValues row exists for the mode, so callers must test for
            // null before use.
            U = null;

            var val = GetModalShapeValues(AnalysisKey, 1, IdModo);

            if (val != null)
            {
                // The vector is sized by the number of shape rows, and each row writes its value
                // at its own Dof index. A full shape therefore needs Dof values 0 to count−1; for
                // example, 6 rows with Dof 0..5 fill all six entries.
                U = new MatrixManager.Vector(val.Count());
                foreach (ModalShapeValues msv in val)
                {
                    U.Set(msv.Dof, msv.Val);
                }
            }
        }

        /// <summary>
        /// Gets the push over data from databasesql server.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="Combination">The combination.</param>
        /// <param name="ModelPointKey">The model point key.</param>
        /// <param name="dof">The dof.</param>
        /// <param name="U">The u.</param>
        /// <param name="F">The f.</param>
        public static void GetPushOverDataFromDBsqlServer(int AnalysisKey,
                                                          int Combination,
                                                          int ModelPointKey,
                                                          Vector3 dof,
                                                          out double[] U,
                                                          out double[] F)
        {
            U = null;
            F = null;

            try
            {
                // One value per stored step of the model point. It is the displacement projected
                // on dof, or the displacement magnitude when dof has zero length.
                U = GetDisplacementModelPoint(AnalysisKey,
                                                 Combination,
                                                 ModelPointKey,
                                                 dof,
                                                 WindowResponseTypeEnum.Displ);

                // Reaction series for the same analysis and combination, projected on the same
                // dof. It comes from a separate table, so U and F have equal length only when both
                // tables store the same steps.
                F = GetReactionSums(AnalysisKey, Combination, dof);
            }
            catch (Exception e)
            {
                EventLoggerAndDebug.Logger.Log(e);
            }
        }

        /// <summary>
        /// Gets the total energy.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="Combination">The combination.</param>
        /// <param name="F">The f.</param>
        public static void GetTotalEnergy(int AnalysisKey,
                                                  int Combination,
                                                  out double[] F)
        {
            // This out-parameter overload and the energy ones below only forward to the
            // array-returning overloads. Each of those reads one column of the ReactionSumStates
            // rows, so all energy series share the reaction rows' step count.
            F = GetTotalEnergy(AnalysisKey, Combination);
        }

        /// <summary>
        /// Gets the elastic energy.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="Combination">The combination.</param>
        /// <param name="F">The f.</param>
        public static void GetElasticEnergy(int AnalysisKey,
                                                        int Combination,
                                                        out double[] F)
        {
            // Elastic energy series, one value per ReactionSum row, read from the Eel column.
            F = GetElasticEnergy(AnalysisKey, Combination);
        }

        /// <summary>
        /// Gets the plastic energy.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="Combination">The combination.</param>
        /// <param name="F">The f.</param>
        public static void GetPlasticEnergy(int AnalysisKey,
                                                        int Combination,
                                                        out double[] F)
        {
            // Energy series read from the Ed column of the same ReactionSum rows.
            F = GetPlasticEnergy(AnalysisKey, Combination);
        }

        /// <summary>
        /// Gets the inertial energy.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="Combination">The combination.</param>
        /// <param name="F">The f.</param>
        public static void GetInertialEnergy(int AnalysisKey,
                                                          int Combination,
                                                          out double[] F)
        {
            // Energy series read from the Ei column of the same ReactionSum rows.
            F = GetInertialEnergy(AnalysisKey, Combination);
        }

        /// <summary>
        /// Gets the damping energy.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="Combination">The combination.</param>
        /// <param name="F">The f.</param>
        public static void GetDampingEnergy(int AnalysisKey,
                                                        int Combination,
                                                        out double[] F)
        {
            // Energy series read from the Evd column of the same ReactionSum rows.
            F = GetDampingEnergy(AnalysisKey, Combination);
        }

        /// <summary>
        /// Gets the reaction sums.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="Combination">The combination.</param>
        /// <param name="dof">The dof.</param>
        /// <param name="F">The f.</param>
        public static void GetReactionSums(int AnalysisKey,
                                                   int Combination,
                                                   Vector3 dof,
                                                   out double[] F)
        {
            // Gives the projected reaction series when dof has nonzero length and the per-step
            // magnitude otherwise.
            F = GetReactionSums(AnalysisKey, Combination, dof);
        }

        /// <summary>
        /// Gets the displacement model point.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="Combination">The combination.</param>
        /// <param name="ModelPointKey">The model point key.</param>
        /// <param name="dof">The dof.</param>
        /// <param name="responseType">Type of the response.</param>
        /// <param name="U">The u.</param>
        public static void GetDisplacementModelPoint(int AnalysisKey,
                                                     int Combination,
                                                     int ModelPointKey,
                                                     Vector3 dof,
                                                     WindowResponseTypeEnum responseType,
                                                     out double[] U)
        {
            // The array overload returns null for any response type other than Displ, Velocity or
            // Acceleration, so U can be null here.
            U = GetDisplacementModelPoint(AnalysisKey, Combination, ModelPointKey, dof, responseType);
        }

        /// <summary>
        /// Returns every SolidState row stored for the vertex key in this analysis and combination,
        /// across all steps and in database order.
        /// </summary>
        public static List<SolidState> GetThisSolidState(int AnalysisKey,
                                                 int Combination,
                                                 int TotalSteps,
                                                 int VertexKey, int NumVertexes, int LineIndexRow)
        {
            return DBManagement.DatabaseManager.database
                     .GetByFilter<SolidState>(DBManagement.DatabaseBase.Tables.SolidStates,
                                              new Dictionary<string, object>() {{"AnalysisKey", AnalysisKey},
                                                                                {"Combination", Combination},
                                                                                {"VertexKey", VertexKey}}).ToList();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Returns true only when the active solver is Bradevia and the request event was raised.
        /// </summary>
        private static bool LoadResultsBradeviaAnalysisRequest(int AnalysisKey, int Combination, int Step)
        {
            if (Software.Solver == SolverEnum.Bradevia)
            {
                LoadResultsBradeviaAnalysisRequestEvent_RaiseEvent(AnalysisKey,
                                                                  Combination,
                                                                  Step);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the per-Dof U and V of one step into the vectors registered by
        /// InitDynamicVectors. If those were never registered, the first Set fails and the catch
        /// only logs it, leaving the solver's vectors unchanged.
        /// </summary>
        private static void UpdateDynamicVectorStates(int AnalysisKey, int Combination, int Step, bool showWaitBar)
        {
            try
            {
                SendLogOnWindows("DynamicVectorStates");
                var stats = DBManagement.DatabaseManager.database.
                                  GetByStep<DynamicVectorsState>(DBManagement.DatabaseBase.Tables.DynamicVectorsState, AnalysisKey, Combination, Step)
                                 .ToList();
                for (int j = 0; j < stats.Count(); j++)
                {
                    _U.Set(stats[j].Dof, stats[j].U);
                    _V.Set(stats[j].Dof, stats[j].V);
                }
            }
            catch (Exception e)
            {
                EventLoggerAndDebug.Logger.Log(e);
            }
        }

        /// <summary>
        /// Folds the largest absolute entry of U into Umax. For example, Umax 0.02 and U {−0.05,
        /// 0.03} give max(0.03, 0.05) = 0.05, so Umax becomes 0.05. An empty U makes Max throw,
        /// which ends the calling loader's loop in its catch.
        /// </summary>
        private static void SetUmax(double[] U)
        {
            Umax = Math.Max(Umax, Math.Max(Math.Abs(U.Max()), Math.Abs(U.Min())));
        }

        /// <summary>
        /// Applies every QuadState row of the step to the quad with the row's ParentKey. It either
        /// replaces that quad's Status or, when envelope is true, merges the row through
        /// SetEnvelope.
        /// </summary>
        private static void UpdateQuadStates(int AnalysisKey,
                                        int Combination,
                                        int Step,
                                        bool showWaitBar,
                                        bool envelope)
        {
            try
            {
                int numberOfelem = _collections.Quads.Count;
                // With no quads the table is not queried at all. Otherwise the element count
                // becomes the progress denominator.
                if (numberOfelem > 0)
                {
                    int i = 0;
                    SendLogOnWindows("UpdateQuadStates");
                    foreach (var state in DBManagement.DatabaseManager.database
                                               .GetByStep<QuadState>(DBManagement.DatabaseBase.Tables.QuadStates, AnalysisKey, Combination, Step))
                    {
                        if (ProgressAnalysisEvent != null)
                        {
                            // Progress is sent only when i/n is an exact hundredth. With 4 quads,
                            // i = 0, 1, 2, 3 give 0, 25, 50 and 75 percent and all four report.
                            // With 3 quads only i = 0 reports, since 33.33… has a fractional part.
                            double val = ((double)i) / ((double)numberOfelem);
                            if ((100 * val) % 1 == 0)
                            {
                                SendProgress(val);
                            }
                            // i advances only while a progress subscriber exists. Without one the
                            // counter stays at 0 and nothing else depends on it.
                            i = i + 1;
                        }
                        // No ContainsKey check is made before Get, unlike the interface and
                        // frame-section loaders, which skip rows whose parent is absent.
                        if (envelope)
                            _collections.Quads.Get(state.ParentKey).GetAs<Quad>().Status.SetEnvelope(state);
                        else
                            _collections.Quads.Get(state.ParentKey).GetAs<Quad>().Status = state;
                        // Umax is raised in both modes here, whereas the fiber and vertex loaders
                        // raise it only when replacing Status.
                        SetUmax(state.U);
                    }
                }
            }
            catch (Exception e)
            {
                EventLoggerAndDebug.Logger.Log(e);
            }
        }

        /// <summary>
        /// Same pattern as the quad loader, applied to FiberStates rows and the Fibers collection,
        /// with the same progress arithmetic.
        /// </summary>
        private static void UpdateFiberStates(int AnalysisKey,
                                            int Combination,
                                            int Step,
                                            bool showWaitBar,
                                            bool envelope)
        {
            try
            {
                int numberOfelem = _collections.Fibers.Count;
                if (numberOfelem > 0)
                {
                    int i = 0;
                    SendLogOnWindows("UpdateFiberStates");
                    foreach (var state in DBManagement.DatabaseManager.database
                                               .GetByStep<FiberState>(DBManagement.DatabaseBase.Tables.FiberStates, AnalysisKey, Combination, Step))
                    {
                        if (ProgressAnalysisEvent != null)
                        {
                            double val = ((double)i) / ((double)numberOfelem);
                            if ((100 * val) % 1 == 0)
                            {
                                SendProgress(val);
                            }
                            i = i + 1;
                        }
                        // In envelope mode the row is merged into the existing Status and Umax is
                        // left unchanged. Only a plain replacement raises Umax.
                        if (envelope)
                            _collections.Fibers.Get(state.ParentKey).GetAs<Fiber>().Status.SetEnvelope(state);
                        else
                        {
                            _collections.Fibers.Get(state.ParentKey).GetAs<Fiber>().Status = state;
                            SetUmax(state.U);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                EventLoggerAndDebug.Logger.Log(e);
            }
        }

        /// <summary>
        /// Applies VertexState rows to vertices by ParentKey. Unlike the other loaders it sends no
        /// progress, only the stage log line.
        /// </summary>
        private static void UpdateVertexStates(int AnalysisKey,
                                          int Combination,
                                          int Step,
                                          bool showWaitBar,
                                          bool envelope)
        {
            try
            {
                if (_collections.Vertices.Count > 0)
                {
                    SendLogOnWindows("UpdateVertexStates");
                    foreach (var state in DBManagement.DatabaseManager.database
                                               .GetByStep<VertexState>(DBManagement.DatabaseBase.Tables.VertexStates, AnalysisKey, Combination, Step))
                    {
                        // Envelope merges through SetEnvelope without touching Umax. A plain load
                        // replaces Status and raises Umax from the row's U.
                        if (envelope)
                            _collections.Vertices.Get(state.ParentKey).GetAs<Vertex>().Status.SetEnvelope(state);
                        else
                        {
                            _collections.Vertices.Get(state.ParentKey).GetAs<Vertex>().Status = state;
                            SetUmax(state.U);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                EventLoggerAndDebug.Logger.Log(e);
            }
        }

        /// <summary>
        /// Loads one element's spring rows for one purpose and one step. When Step equals StepMax
        /// the SpringStates table is read, otherwise SpringStatesTmp. If that read returns nothing,
        /// SpringStatesTmp is queried again, so for the final step the temporary table is the
        /// fallback, while for earlier steps the same query simply repeats.
        /// </summary>
        public static void UpdateSpringStates(int AnalysisKey, int Combination, int Step, int StepMax, ref ComputationalElement el, SpringPurposeEnum purpose)
        {
            try
            {
                var list = DBManagement.DatabaseManager.database
                                                        .GetByFilter<SpringStateDBclass>((StepMax == Step) ? DBManagement.DatabaseBase.Tables.SpringStates : DBManagement.DatabaseBase.Tables.SpringStatesTmp,
                                                                                       new Dictionary<string, object>() { { "AnalysisKey", AnalysisKey },
                                                                                                                          { "Combination", Combination },
                                                                                                                          { "Step", Step },
                                                                                                                          { "ParentKey", el.Key },
                                                                                                                          { "ParentType", (int)el.TypeElem },
                                                                                                                          { "SpringPurpose", (int)purpose } }).ToList();
                // An empty first result triggers the retry. If the retry is also empty, the
                // element's springs keep their previous state.
                if (list.Count == 0)
                {
                    list = DBManagement.DatabaseManager.database
                                                .GetByFilter<SpringStateDBclass>(DBManagement.DatabaseBase.Tables.SpringStatesTmp,
                                                                               new Dictionary<string, object>() { { "AnalysisKey", AnalysisKey },
                                                                                                                  { "Combination", Combination },
                                                                                                                  { "Step", Step },
                                                                                                                  { "ParentKey", el.Key },
                                                                                                                  { "ParentType", (int)el.TypeElem },
                                                                                                                  { "SpringPurpose", (int)purpose } }).ToList();
                }

                // Writes each row into the matching spring of el, always as a plain replacement
                // and never as an envelope.
                UpdateSpringStates(list, ref el);
            }
            catch (Exception e)
            {
                EventLoggerAndDebug.Logger.Log(e);
            }
        }

        /// <summary>
        /// Returns the element's spring history across all steps: rows from SpringStatesTmp first,
        /// then rows from SpringStates appended. Nothing is sorted or deduplicated, so a step
        /// stored in both tables appears twice. A failure is logged and returns null, not an empty
        /// sequence.
        /// </summary>
        public static IEnumerable<SpringStateDBclass> GetSpringStates(int AnalysisKey, int Combination, Element el, SpringPurposeEnum purpose)
        {
            try
            {
                var list = DBManagement.DatabaseManager.database.GetByFilter<SpringStateDBclass>(DBManagement.DatabaseBase.Tables.SpringStatesTmp,
                                                                                       new Dictionary<string, object>() { {"AnalysisKey", AnalysisKey },
                                                                                                                          {"Combination", Combination },
                                                                                                                          {"ParentKey", el.Key },
                                                                                                                          {"ParentType", (int)el.TypeElem },
                                                                                                                          {"SpringPurpose", (int)purpose } }).ToList();
                list.AddRange(DBManagement.DatabaseManager.database.GetByFilter<SpringStateDBclass>(DBManagement.DatabaseBase.Tables.SpringStates,
                                                                               new Dictionary<string, object>() { {"AnalysisKey", AnalysisKey },
                                                                                                                  {"Combination", Combination },
                                                                                                                  {"ParentKey", el.Key },
                                                                                                                  {"ParentType", (int)el.TypeElem },
                                                                                                                  {"SpringPurpose", (int)purpose } }).ToList());

                return list;
            }
            catch (Exception e)
            {
                EventLoggerAndDebug.Logger.Log(e);
                return null;
            }
        }

        /// <summary>
        /// Counts the springs the model should have a state row for; this count is the progress
        /// denominator and the check total in the bulk spring loader. Per Interface it adds
        /// Trasv_1, Trasv_2 if present, Slid and SlidOutPlan; per InterfaceMF it adds Trasv, Slid
        /// and SlidOutPlan; per section it adds Springs or FiberX; then one per quad and per truss.
        /// For example, one Interface with 4, 4, 2 and 2 springs plus 3 quads gives 15.
        /// </summary>
        private static int GetNumberOfSprings()
        {
            int sum = 0;
            foreach (var el in _collections.Interfaces.Collection.Values)
            {
                sum = sum + el.Trasv_1.Count();
                // Trasv_2 may be null and then adds nothing. The other lists are counted without a
                // null test.
                if (el.Trasv_2 != null)
                    sum = sum + el.Trasv_2.Count();
                sum = sum + el.Slid.Count();
                sum = sum + el.SlidOutPlan.Count();
            }

            foreach (var el in _collections.InterfacesMF.Collection.Values)
            {
                sum = sum + el.Trasv.Count();
                sum = sum + el.Slid.Count();
                sum = sum + el.SlidOutPlan.Count();
            }

            foreach (var el in _collections.FrameSections.Collection.Values)
            {
                // Sections that are neither plastic nor fiber sections add no springs.
                if (el is PlasticFrameSection)
                {
                    sum = sum + ((PlasticFrameSection)el).Springs.Count();
                }
                else if (el is FiberFrameSection)
                {
                    sum = sum + ((FiberFrameSection)el).FiberX.Count();
                }
            }

            sum = sum + _collections.Quads.Count;
            sum = sum + _collections.Truss.Count;

            return sum;
        }

        /// <summary>
        /// Bulk spring load for one step. It chooses the same table as the per-element overload and
        /// uses the same SpringStatesTmp fallback on an empty result, then applies every row with
        /// the Envelope flag.
        /// </summary>
        private static void UpdateSpringStates(int AnalysisKey, int Combination, int Step, bool Envelope)
        {
            SendLogOnWindows("UpdateSpringStates");
            // StepMax is the Step recorded on the analysis state of this combination. Only a
            // request for that step reads the SpringStates table; every other step goes to
            // SpringStatesTmp.
            int StepMax = _collections.Analyses[AnalysisKey].States[Combination].Step;

            var list = DBManagement.DatabaseManager.database.GetByStep<SpringStateDBclass>((StepMax == Step) ? DBManagement.DatabaseBase.Tables.SpringStates : DBManagement.DatabaseBase.Tables.SpringStatesTmp, AnalysisKey, Combination, Step).ToList();
            if (list.Count == 0)
                list = DBManagement.DatabaseManager.database.GetByStep<SpringStateDBclass>(DBManagement.DatabaseBase.Tables.SpringStatesTmp, AnalysisKey, Combination, Step).ToList();
            UpdateSpringStates(list, Envelope);
        }

        /// <summary>
        /// Resolves each row to its live Spring through the global collections and hands it to the
        /// row's SetSpring. Failures are per row: an exception is logged with both objects' text,
        /// and the loop moves on to the next row.
        /// </summary>
        private static void UpdateSpringStates(IEnumerable<SpringStateDBclass> _list, bool Envelope)
        {
            Spring spring = null;
            int numberOfelem = GetNumberOfSprings();
            int i = 0;
            foreach (var spr in _list)
            {
                try
                {

                    // Progress uses the same exact-hundredth test as the element loaders, with
                    // GetNumberOfSprings as the denominator. Here i does not depend on having a
                    // subscriber.
                    if (ProgressAnalysisEvent != null)
                    {
                        double val = ((double)i) / ((double)numberOfelem);
                        if ((100 * val) % 1 == 0)
                        {
                            SendProgress(val);
                        }
                    }
                    spring = GetSpringFromSpringStateDBClass(spr);
                    if (spring != null)
                    {
                        // The row's SpringType must match the found spring's Type. On a mismatch
                        // the row is logged and skipped, and continue also skips the i increment
                        // at the loop end, so such rows are not counted.
                        if (spring.Type != spr.SpringType)
                        {
                            EventLoggerAndDebug.Logger.Log("Error in dbOutputManager>UpdateSpringStates: il tipo di molla è diverso da quello previsto");
                            continue;
                        }
                        // Rows whose spring lookup returned null fall through without a message
                        // but are still counted by i below.
                        spr.SetSpring(ref spring, Envelope);
                    }
                }
                catch (Exception e)
                {
                    string msg = "Error in dbOutputManager>UpdateSpringStates:";
                    if (spr != null) msg = msg + " SpringStateDBclass=" + spr.ToString();
                    if (spring != null) msg = msg + ", Spring=" + spring.ToString();
                    EventLoggerAndDebug.Logger.Log(e, msg);
                }
                i = i + 1;
            }
            // Compares counted rows with the expected spring total. For example, 15 expected
            // springs with 14 rows read, or with one type mismatch among 15 rows, logs this
            // message once.
            if (i != numberOfelem) EventLoggerAndDebug.Logger.Log("Error in reading spring status");
        }

        /// <summary>
        /// Per-element variant of the row loop. A type mismatch is logged but the row is still
        /// applied; a missing spring is logged as well; every row is applied without envelope.
        /// </summary>
        private static void UpdateSpringStates(IEnumerable<SpringStateDBclass> _list, ref ComputationalElement el)
        {
            Spring spring = null;
            foreach (var spr in _list)
            {
                try
                {
                    // Looks the spring up inside el itself, not in the global collections, so rows
                    // for other parent types return null and reach the "not found" log below.
                    spring = GetSpringFromSpringStateDBclass(spr, el);
                    if (spring != null)
                    {
                        if (spring.Type != spr.SpringType)
                        {
                            EventLoggerAndDebug.Logger.Log("Error 100 in dbOutputManager>UpdateSpringStates: il tipo di spring è diverso da quello previsto");
                        }
                        spr.SetSpring(ref spring, false);
                    }
                    else
                    {
                        EventLoggerAndDebug.Logger.Log("Error 200 in dbOutputManager>UpdateSpringStates: non è stata individuata la spring");
                    }
                }
                catch (Exception e)
                {
                    string msg = "Error 300 in dbOutputManager>UpdateSpringStates:";

                    if (spr != null)
                        msg = msg + " SpringStateDBclass=" + spr.ToString();
                    else
                        msg += " SpringStateDBclass is null";

                    if (spring != null)
                        msg = msg + ", Spring=" + spring.ToString();
                    else
                        msg += ", Spring is null";

                    EventLoggerAndDebug.Logger.Log(e, msg);
                }
            }
        }

        /// <summary>
        /// Finds the Spring a row refers to. ParentType picks the collection, SpringPurpose picks
        /// the list inside the parent, and Id indexes that list; truss and quad each hold a single
        /// Spring. Absent interfaces or sections are logged. Any unmatched type or purpose returns
        /// null; an out-of-range Id throws, and the catch logs the row and also returns null.
        /// </summary>
        private static Spring GetSpringFromSpringStateDBClass(SpringStateDBclass spr)
        {
            try
            {
                switch (spr.ParentType)
                {
                    case ElementTypeEnum.Truss://Truss
                        return _collections.Truss.Get(spr.ParentKey).GetAs<Truss>().Spring;

                    case ElementTypeEnum.Quad:
                        return _collections.Quads.Get(spr.ParentKey).GetAs<Quad>().Spring;

                    case ElementTypeEnum.InterfaceMF://InterfaceMF
                        if (_collections.InterfacesMF.Collection.ContainsKey(spr.ParentKey))
                        {
                            InterfaceMF interf = _collections.InterfacesMF.Get(spr.ParentKey).GetAs<InterfaceMF>();
                            switch (spr.SpringPurpose)
                            {
                                // InterfaceMF has a single transversal list reached through
                                // Transversal1. A Transversal2 row falls to default and yields
                                // null.
                                case SpringPurposeEnum.Transversal1:
                                    return interf.Trasv[spr.Id];

                                case SpringPurposeEnum.Slid:
                                    return interf.Slid[spr.Id];

                                case SpringPurposeEnum.SlidOutOfPlan:
                                    return interf.SlidOutPlan[spr.Id];

                                default:
                                    break;
                            }
                        }
                        else
                        {
                            EventLoggerAndDebug.Logger.Log("Error in dbOutputManager>GetSpringBySpringDBClass: indice non trovato");
                        }
                        break;

                    case ElementTypeEnum.Interface://Interface
                        if (_collections.Interfaces.Collection.ContainsKey(spr.ParentKey))
                        {
                            Interface interf = _collections.Interfaces.Get(spr.ParentKey).GetAs<Interface>();
                            switch (spr.SpringPurpose)
                            {
                                // A plain Interface has two transversal lists, so Transversal1 and
                                // Transversal2 index Trasv_1 and Trasv_2 separately.
                                case SpringPurposeEnum.Transversal1:
                                    return interf.Trasv_1[spr.Id];

                                case SpringPurposeEnum.Transversal2:
                                    return interf.Trasv_2[spr.Id];

                                case SpringPurposeEnum.Slid:
                                    return interf.Slid[spr.Id];

                                case SpringPurposeEnum.SlidOutOfPlan:
                                    return interf.SlidOutPlan[spr.Id];

                                default:
                                    break;
                            }
                        }
                        else
                        {
                            EventLoggerAndDebug.Logger.Log("Error in dbOutputManager>GetSpringBySpringDBClass: indice non trovato");
                        }
                        break;

                    case ElementTypeEnum.FiberFrameSection:
                        //FiberFrameSection
                        if (_collections.FrameSections.Collection.ContainsKey(spr.ParentKey))
                        {
                            // The as-cast gives null when the stored section is not a
                            // FiberFrameSection. The FiberX access then throws, and the catch logs
                            // the row.
                            var section = _collections.FrameSections.Get(spr.ParentKey) as FiberFrameSection;
                            switch (spr.SpringPurpose)
                            {
                                // The three fiber purposes all index the same FiberX list, so Id
                                // is a position in that combined list and not within one material
                                // group.
                                case SpringPurposeEnum.steel_bars:
                                case SpringPurposeEnum.cls_cover:
                                case SpringPurposeEnum.cls_core:
                                    return section.FiberX[spr.Id];

                                default:
                                    break;
                            }
                        }
                        else
                        {
                            EventLoggerAndDebug.Logger.Log("Error in dbOutputManager>GetSpringBySpringDBClass: indice non trovato");
                        }
                        break;

                    case ElementTypeEnum.PlasticFrameSection:
                        //PlasticFrameSection

                        if (_collections.FrameSections.Collection.ContainsKey(spr.ParentKey))
                        {
                            // Plastic sections ignore SpringPurpose and index Springs by Id
                            // directly.
                            return (_collections.FrameSections.Get(spr.ParentKey) as PlasticFrameSection).Springs[spr.Id];
                        }
                        else
                        {
                            EventLoggerAndDebug.Logger.Log("Error in dbOutputManager>GetSpringBySpringDBClass: indice non trovato");
                        }
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                EventLoggerAndDebug.Logger.Log(e, spr.ToString());
            }
            return null;
        }

        /// <summary>
        /// Same lookup as above, but against a given element instead of the collections. The
        /// element's runtime type must match ParentType, otherwise null is returned and, unless
        /// ErrorOnNotfoundElement is false, a message is logged. Frame-section parent types have no
        /// case here and return null without a message.
        /// </summary>
        private static Spring GetSpringFromSpringStateDBclass(SpringStateDBclass spr, Element el, bool ErrorOnNotfoundElement=true)
        {
            try
            {
                switch (spr.ParentType)
                {
                    case ElementTypeEnum.Truss://Truss
                        if (el is Truss)
                        {
                            return (el as Truss).Spring;
                        }
                        else
                        {
                            if (ErrorOnNotfoundElement)
                                EventLoggerAndDebug.Logger.Log("Error in GetSpringBySpringDBClass(SpringStateDBclass spr, Element el): el isnot Truss");
                        }
                        break;

                    case ElementTypeEnum.Quad:
                        if (el is Quad)
                        {
                            return (el as Quad).Spring;
                        }
                        else
                        {
                            if (ErrorOnNotfoundElement)
                                EventLoggerAndDebug.Logger.Log("Error in GetSpringBySpringDBClass(SpringStateDBclass spr, Element el): el isnot Quad");
                        }
                        break;

                    case ElementTypeEnum.Interface://Interface
                        if (el is Interface)
                        {
                            Interface interf = el as Interface;
                            switch (spr.SpringPurpose)
                            {
                                case SpringPurposeEnum.Transversal1:
                                    return interf.Trasv_1[spr.Id];

                                case SpringPurposeEnum.Transversal2:
                                    return interf.Trasv_2[spr.Id];

                                case SpringPurposeEnum.Slid:
                                    return interf.Slid[spr.Id];

                                case SpringPurposeEnum.SlidOutOfPlan:
                                    return interf.SlidOutPlan[spr.Id];

                                default:
                                    break;
                            }
                        }
                        else
                        {
                            if (ErrorOnNotfoundElement)
                                EventLoggerAndDebug.Logger.Log("Error in GetSpringBySpringDBClass(SpringStateDBclass spr, Element el): el isnot Interface");
                        }
                        break;

                    case ElementTypeEnum.InterfaceMF://InterfaceMF
                        if (el is InterfaceMF)
                        {
                            InterfaceMF interf = el as InterfaceMF;
                            switch (spr.SpringPurpose)
                            {
                                case SpringPurposeEnum.Transversal1:
                                    return interf.Trasv[spr.Id];

                                case SpringPurposeEnum.Slid:
                                    return interf.Slid[spr.Id];

                                case SpringPurposeEnum.SlidOutOfPlan:
                                    return interf.SlidOutPlan[spr.Id];

                                default:
                                    break;
                            }
                        }
                        else
                        {
                            if (ErrorOnNotfoundElement)
                                EventLoggerAndDebug.Logger.Log("Error in GetSpringBySpringDBClass(SpringStateDBclass spr, Element el): el isnot Interface");
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                EventLoggerAndDebug.Logger.Log(e);
            }
            return null;
        }

        /// <summary>
        /// Gets the spring states.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="Combination">The combination.</param>
        /// <param name="TotalSteps">The total steps.</param>
        /// <param name="ParentKey">The parent key.</param>
        /// <param name="ParentType">Type of the parent.</param>
        /// <param name="SpringPurpose">The spring purpose.</param>
        /// <param name="Id">The id.</param>
        /// <returns></returns>
         public static List<SpringStateDBclass> GetSpringStates(int AnalysisKey,
                                                     int Combination,
                                                     int TotalSteps,
                                                     int ParentKey,
                                                     ElementTypeEnum ParentType,
                                                     SpringPurposeEnum SpringPurpose,
                                                     int Id)
        {

            // Queries only SpringStatesTmp, filtered down to one spring through IdLocal. Rows held
            // only in SpringStates are not part of the result.
            return DBManagement.DatabaseManager.database
                     .GetByFilter<SpringStateDBclass>(DBManagement.DatabaseBase.Tables.SpringStatesTmp,
                                                    new Dictionary<string, object>() { { "AnalysisKey", AnalysisKey }, { "Combination", Combination }, { "ParentKey", ParentKey }, { "ParentType", (int)ParentType }, { "SpringPurpose", (int)SpringPurpose }, { "IdLocal", Id } }).ToList();
        }

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <param name="ResponseType">Type of the response.</param>
        /// <param name="list">The list.</param>
        /// <returns>
        /// array Values
        /// </returns>
        public static double[] GetValues(ResponseTypeEnum ResponseType, List<FrameSectionState> list)
        {
            // Produces one display value per FrameSectionState row, converted from base units to
            // the current default unit set. NormalStress11, Stress and unlisted response types
            // leave 0, and Mode stores the row index.
            double[] vals = new double[list.Count()];
            for (int i = 0; i < list.Count(); i++)
            {
                var x = list[i];
                switch (ResponseType)
                {
                    case ResponseTypeEnum.NormalStress11:
                    case ResponseTypeEnum.Stress:
                        break;

                    case ResponseTypeEnum.Mode:
                        vals[i] = i;
                        break;

                    // Converts each component first, then takes the Euclidean length. For example,
                    // X 3 and Y 4 in display units with Z 0 give √(9 + 16 + 0) = 5.
                    case ResponseTypeEnum.ResultantDisplacement:
                        vals[i] = Math.Pow(UnitsManagement.UnitSetDefault.ConvertFromBase(x.DisplacementsSx[0], DimensionalFigureEnum.Len), 2);
                        vals[i] += Math.Pow(UnitsManagement.UnitSetDefault.ConvertFromBase(x.DisplacementsSx[1], DimensionalFigureEnum.Len), 2);
                        vals[i] += Math.Pow(UnitsManagement.UnitSetDefault.ConvertFromBase(x.DisplacementsSx[2], DimensionalFigureEnum.Len), 2);
                        vals[i] = Math.Pow(vals[i], 0.5);
                        break;

                    case ResponseTypeEnum.FrameDisplX:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.DisplacementsSx[0], DimensionalFigureEnum.Len);
                        break;

                    case ResponseTypeEnum.FrameDisplY:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.DisplacementsSx[1], DimensionalFigureEnum.Len);
                        break;

                    case ResponseTypeEnum.FrameDisplZ:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.DisplacementsSx[2], DimensionalFigureEnum.Len);
                        break;

                    case ResponseTypeEnum.FrameRotationsX:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.RotationsSx[0], DimensionalFigureEnum.Angle);
                        break;

                    case ResponseTypeEnum.FrameRotationsY:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.RotationsSx[1], DimensionalFigureEnum.Angle);
                        break;

                    case ResponseTypeEnum.FrameRotationsZ:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.RotationsSx[2], DimensionalFigureEnum.Angle);
                        break;

                    // Deformations index 0 is axial strain and indices 1 to 3 are curvatures about
                    // Y, Z and T. These match the GetLabel cases that tag them Pure and Curvature.
                    case ResponseTypeEnum.FrameAxialStrain:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.Deformations[0], DimensionalFigureEnum.Pure);
                        break;

                    case ResponseTypeEnum.FrameCurvaturesY:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.Deformations[1], DimensionalFigureEnum.Curvature);
                        break;

                    case ResponseTypeEnum.FrameCurvaturesZ:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.Deformations[2], DimensionalFigureEnum.Curvature);
                        break;

                    case ResponseTypeEnum.FrameCurvaturesT:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.Deformations[3], DimensionalFigureEnum.Curvature);
                        break;

                    // Forces layout used here: 0 axial force, 1 My, 2 Mz, 3 torsional moment.
                    case ResponseTypeEnum.AxialNormalForce:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.Forces[0], DimensionalFigureEnum.Force);
                        break;

                    case ResponseTypeEnum.FrameMt:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.Forces[3], DimensionalFigureEnum.Moment);
                        break;

                    case ResponseTypeEnum.FrameMy:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.Forces[1], DimensionalFigureEnum.Moment);
                        break;

                    case ResponseTypeEnum.FrameMz:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.Forces[2], DimensionalFigureEnum.Moment);
                        break;

                    // Combined bending moment √(My² + Mz²) of the converted components. For
                    // example, 6 and 8 give 10.
                    case ResponseTypeEnum.FrameM:
                        vals[i] = Math.Pow(UnitsManagement.UnitSetDefault.ConvertFromBase(x.Forces[1], DimensionalFigureEnum.Moment), 2);
                        vals[i] += Math.Pow(UnitsManagement.UnitSetDefault.ConvertFromBase(x.Forces[2], DimensionalFigureEnum.Moment), 2);
                        vals[i] = Math.Pow(vals[i], 0.5);
                        break;

                    // Beta factors are dimensionless and pass through the Pure conversion;
                    // GetLabel shows them with no unit.
                    case ResponseTypeEnum.FrameBetaX:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.BetaX, DimensionalFigureEnum.Pure);
                        break;

                    case ResponseTypeEnum.FrameBetaY:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.BetaY, DimensionalFigureEnum.Pure);
                        break;

                    case ResponseTypeEnum.FrameBetaZ:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.BetaZ, DimensionalFigureEnum.Pure);
                        break;

                    case ResponseTypeEnum.FrameBetaT:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.BetaT, DimensionalFigureEnum.Pure);
                        break;

                    default:
                        break;
                }
            }

            return vals;
        }

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <param name="s">The spring.</param>
        /// <param name="ResponseType">Type of the response.</param>
        /// <param name="list">The list.</param>
        /// <returns></returns>
        public static double[] GetValues(Spring s, ResponseTypeEnum ResponseType, List<SpringStateDBclass> list)
        {
            // L falls back to 1 when the spring length is zero, so NormalStress11 then returns U
            // unchanged instead of dividing by zero. For example, U 0.002 over L 0.5 gives 0.004.
            // Stress divides F by s.Area as it is. Unlisted responses store the row index, unlike
            // the frame overload, which leaves 0.
            double[] vals = new double[list.Count()];
            double L = s.Length;
            if (L == 0) L = 1;
            for (int i = 0; i < list.Count(); i++)
            {
                var x = list[i];
                switch (ResponseType)
                {
                    case ResponseTypeEnum.ResultantDisplacement:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.U, DimensionalFigureEnum.Len);
                        break;

                    case ResponseTypeEnum.NormalStress11:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.U / L, DimensionalFigureEnum.Pure);
                        break;

                    case ResponseTypeEnum.Stress:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.F / s.Area, DimensionalFigureEnum.ForcePerSurface);
                        break;

                    case ResponseTypeEnum.AxialNormalForce:
                        vals[i] = UnitsManagement.UnitSetDefault.ConvertFromBase(x.F, DimensionalFigureEnum.Force);
                        break;

                    default:
                        vals[i] = i;
                        break;
                }
            }

            return vals;
        }

        /// <summary>
        /// Returns an axis label and, through df, the dimension of the values GetValues produces
        /// for the same response type. Labels embed the unit symbol of the current default unit
        /// set. Unlisted responses keep df Pure and use the enum name, so Mode is labelled "Mode".
        /// </summary>
        public static string GetLabel(ResponseTypeEnum ResponseType, out DimensionalFigureEnum df)
        {
            df = DimensionalFigureEnum.Pure;
            string label = ResponseType.ToString();

            switch (ResponseType)
            {
                case ResponseTypeEnum.ResultantDisplacement:
                case ResponseTypeEnum.FrameDisplX:
                case ResponseTypeEnum.FrameDisplY:
                case ResponseTypeEnum.FrameDisplZ:
                case ResponseTypeEnum.DisplacementMode:
                    df = DimensionalFigureEnum.Len;
                    label = "U [" + UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Len) + "]";
                    break;

                case ResponseTypeEnum.FrameRotationsX:
                case ResponseTypeEnum.FrameRotationsY:
                case ResponseTypeEnum.FrameRotationsZ:
                    df = DimensionalFigureEnum.Angle;
                    label = "Rotation [" + UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Angle) + "]";
                    break;

                // Strain and the beta factors are dimensionless, so df stays Pure and no unit is
                // shown.
                case ResponseTypeEnum.FrameAxialStrain:
                    label = "Strain";
                    break;

                case ResponseTypeEnum.FrameCurvaturesY:
                    df = DimensionalFigureEnum.Curvature;
                    label = "Curvature Y [" + UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Curvature) + "]";
                    break;

                case ResponseTypeEnum.FrameCurvaturesZ:
                    df = DimensionalFigureEnum.Curvature;
                    label = "Curvature Z [" + UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Curvature) + "]";
                    break;

                case ResponseTypeEnum.FrameCurvaturesT:
                    df = DimensionalFigureEnum.Curvature;
                    label = "Curvature T [" + UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Curvature) + "]";
                    break;

                case ResponseTypeEnum.FrameCurvatures:
                    df = DimensionalFigureEnum.Curvature;
                    label = "Curvature [" + UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Curvature) + "]";
                    break;

                case ResponseTypeEnum.AxialNormalForce:
                    df = DimensionalFigureEnum.Force;
                    label = "Axial load [" + UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Force) + "]";
                    break;

                case ResponseTypeEnum.FrameShearYForces:
                    df = DimensionalFigureEnum.Force;
                    label = "Shear load in Y-dir [" + UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Force) + "]";
                    break;

                case ResponseTypeEnum.FrameShearZForces:
                    df = DimensionalFigureEnum.Force;
                    label = "Shear load in Z-dir [" + UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Force) + "]";
                    break;

                case ResponseTypeEnum.FrameShearForces:
                    df = DimensionalFigureEnum.Force;
                    label = "Shear load [" + UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Force) + "]";
                    break;

                case ResponseTypeEnum.FrameMy:
                    df = DimensionalFigureEnum.Moment;
                    label = "Bending moment in Y-dir [" + UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Moment) + "]";
                    break;

                case ResponseTypeEnum.FrameMz:
                    df = DimensionalFigureEnum.Moment;
                    label = "Bending moment in Z-dir [" + UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Moment) + "]";
                    break;

                case ResponseTypeEnum.FrameM:
                    df = DimensionalFigureEnum.Moment;
                    label = "Bending moment [" + UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Moment) + "]";
                    break;

                case ResponseTypeEnum.FrameMt:
                    df = DimensionalFigureEnum.Moment;
                    label = "Torsional Moment [" + UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Moment) + "]";
                    break;

                case ResponseTypeEnum.FrameBetaX:
                    label = "BetaX";
                    break;

                case ResponseTypeEnum.FrameBetaY:
                    label = "BetaY";
                    break;

                case ResponseTypeEnum.FrameBetaZ:
                    label = "BetaZ";
                    break;

                case ResponseTypeEnum.FrameBetaT:
                    label = "BetaT";
                    break;

                // Labelled Strain because the spring overload of GetValues returns U divided by
                // length for NormalStress11.
                case ResponseTypeEnum.NormalStress11:
                    label = "Strain";
                    break;

                case ResponseTypeEnum.Stress:
                    df = DimensionalFigureEnum.ForcePerSurface;
                    label = "Stress [" + UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.ForcePerSurface) + "]";
                    break;

                default:
                    break;
            }

            return label;
        }

        /// <summary>
        /// Applies InterfaceStateMF rows by ParentKey, always replacing Status. There is no
        /// envelope merge, no ContainsKey check and no matrix allocation.
        /// </summary>
        private static void UpdateInterfaceStatesMF(int AnalysisKey,
                                        int Combination,
                                        int Step,
                                        bool showWaitBar,
                                        bool SolverCall)
        {
            try
            {
                int numberOfelem = _collections.InterfacesMF.Count;
                if (numberOfelem > 0)
                {
                    int i = 0;
                    SendLogOnWindows("UpdateInterfaceStatesMF");
                    foreach (var state in DBManagement.DatabaseManager.database
                                               .GetByStep<InterfaceStateMF>(DBManagement.DatabaseBase.Tables.InterfaceStatesMF, AnalysisKey, Combination, Step))
                    {
                        if (ProgressAnalysisEvent != null)
                        {
                            double val = ((double)i) / ((double)numberOfelem);
                            if ((100 * val) % 1 == 0)
                            {
                                SendProgress(val);
                            }
                            i = i + 1;
                        }
                        _collections.InterfacesMF.Get(state.ParentKey).GetAs<InterfaceMF>().Status = state;
                        SetUmax(state.U);
                    }
                }
            }
            catch (Exception e)
            {
                EventLoggerAndDebug.Logger.Log(e);
            }
        }

        /// <summary>
        /// Applies InterfaceState rows, but only those whose ParentKey exists in the Interfaces
        /// collection; other rows are skipped without a message and still count toward progress.
        /// </summary>
        private static void UpdateInterfaceStates(int AnalysisKey,
                                       int Combination,
                                       int Step,
                                       bool showWaitBar,
                                       bool SolverCall,
                                       bool envelope)
        {
            try
            {
                int numberOfelem = _collections.Interfaces.Count;
                if (numberOfelem > 0)
                {
                    int i = 0;
                    SendLogOnWindows("UpdateInterfaceStates");
                    foreach (var state in DBManagement.DatabaseManager.database
                                               .GetByStep<InterfaceState>(DBManagement.DatabaseBase.Tables.InterfaceStates, AnalysisKey, Combination, Step))
                    {
                        if (ProgressAnalysisEvent != null)
                        {
                            double val = ((double)i) / ((double)numberOfelem);
                            if ((100 * val) % 1 == 0)
                            {
                                SendProgress(val);
                            }
                            i = i + 1;
                        }
                        if (_collections.Interfaces.ContainsKey(state.ParentKey))
                        {
                            var el = _collections.Interfaces.Get(state.ParentKey).GetAs<Interface>();
                            if (envelope)
                                el.Status.SetEnvelope(state);
                            else
                                el.Status = state;
                            SetUmax(state.U);

                            // On solver calls, any of K, Kslid and KslidOutPlan missing from the
                            // loaded status is allocated, sized by the matching Interface
                            // degree-of-freedom helper. Matrices already present are kept.
                            if (SolverCall)
                            {
                                if (el.Status.K == null)
                                    el.Status.K = new MatrixManager.MatrixBase(true, Interface.GetFlexionalGdl(), Interface.GetFlexionalGdl());

                                if (el.Status.Kslid == null)
                                    el.Status.Kslid = new MatrixManager.MatrixBase(true, Interface.GetSlidingInplaneGdl(), Interface.GetSlidingInplaneGdl());

                                if (el.Status.KslidOutPlan == null)
                                    el.Status.KslidOutPlan = new MatrixManager.MatrixBase(true, Interface.GetSlidingOutOfplaneGdl(), Interface.GetSlidingOutOfplaneGdl());
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                EventLoggerAndDebug.Logger.Log(e);
            }
        }

        /// <summary>
        /// Applies RestraintState rows to restraints by ParentKey, always replacing Status and
        /// raising Umax.
        /// </summary>
        private static void UpdateRestraintStates(int AnalysisKey,
                                        int Combination,
                                        int Step,
                                        bool showWaitBar)
        {
            try
            {
                int numberOfelem = _collections.Restraints.Count;
                if (numberOfelem > 0)
                {
                    int i = 0;
                    SendLogOnWindows("UpdateRestraintStates");
                    foreach (var state in DBManagement.DatabaseManager.database
                                               .GetByStep<RestraintState>(DBManagement.DatabaseBase.Tables.RestraintStates, AnalysisKey, Combination, Step))
                    {
                        if (ProgressAnalysisEvent != null)
                        {
                            double val = ((double)i) / ((double)numberOfelem);
                            if ((100 * val) % 1 == 0)
                            {
                                SendProgress(val);
                            }
                            i = i + 1;
                        }
                        _collections.Restraints.Get(state.ParentKey).GetAs<Restraint>().Status = state;
                        SetUmax(state.U);
                    }
                }
            }
            catch (Exception e)
            {
                EventLoggerAndDebug.Logger.Log(e);
            }
        }

        /// <summary>
        /// Applies SolidState rows to solids by ParentKey, always replacing Status and raising
        /// Umax.
        /// </summary>
        private static void UpdateSolidStates(int AnalysisKey,
                                        int Combination,
                                        int Step,
                                        bool showWaitBar)
        {
            try
            {
                int numberOfelem = _collections.Solids.Count;
                if (numberOfelem > 0)
                {
                    int i = 0;
                    SendLogOnWindows("UpdateSolidStates");

                    foreach (var state in DBManagement.DatabaseManager.database
                                               .GetByStep<SolidState>(DBManagement.DatabaseBase.Tables.SolidStates, AnalysisKey, Combination, Step))
                    {
                        if (ProgressAnalysisEvent != null)
                        {
                            double val = ((double)i) / ((double)numberOfelem);
                            if ((100 * val) % 1 == 0)
                            {
                                SendProgress(val);
                            }
                            i = i + 1;
                        }
                        _collections.Solids.Get(state.ParentKey).GetAs<Solid>().Status = state;
                        SetUmax(state.U);
                    }
                }
            }
            catch (Exception e)
            {
                EventLoggerAndDebug.Logger.Log(e);
            }
        }

        /// <summary>
        /// Applies TrussState rows to trusses by ParentKey, always replacing Status and raising
        /// Umax.
        /// </summary>
        private static void UpdateTrussStates(int AnalysisKey,
                                         int Combination,
                                         int Step,
                                         bool showWaitBar)
        {
            try
            {
                int numberOfelem = _collections.Truss.Count;
                if (numberOfelem > 0)
                {
                    int i = 0;
                    SendLogOnWindows("UpdateTrussStates");
                    foreach (var state in DBManagement.DatabaseManager.database
                                               .GetByStep<TrussState>(DBManagement.DatabaseBase.Tables.TrussStates, AnalysisKey, Combination, Step))
                    {
                        if (ProgressAnalysisEvent != null)
                        {
                            double val = ((double)i) / ((double)numberOfelem);
                            if ((100 * val) % 1 == 0)
                            {
                                SendProgress(val);
                            }
                            i = i + 1;
                        }
                        _collections.Truss.Get(state.ParentKey).GetAs<Truss>().Status = state;
                        SetUmax(state.U);
                    }
                }
            }
            catch (Exception e)
            {
                EventLoggerAndDebug.Logger.Log(e);
            }
        }

        /// <summary>
        /// Applies FrameState rows to frames by ParentKey. The section loader that runs after it
        /// relies on these frames when copying beta factors.
        /// </summary>
        private static void UpdateFrameStates(int AnalysisKey,
                                            int Combination,
                                            int Step,
                                            bool showWaitBar)
        {
            try
            {
                int numberOfelem = _collections.Frames.Count;
                if (numberOfelem > 0)
                {
                    int i = 0;
                    SendLogOnWindows("UpdateFrameStates");
                    foreach (var state in DBManagement.DatabaseManager.database
                                               .GetByStep<FrameState>(DBManagement.DatabaseBase.Tables.FrameStates, AnalysisKey, Combination, Step))
                    {
                        if (ProgressAnalysisEvent != null)
                        {
                            double val = ((double)i) / ((double)numberOfelem);
                            if ((100 * val) % 1 == 0)
                            {
                                SendProgress(val);
                            }
                            i = i + 1;
                        }
                        _collections.Frames.Get(state.ParentKey).GetAs<Frame>().Status = state;
                        SetUmax(state.U);
                    }
                }
            }
            catch (Exception e)
            {
                EventLoggerAndDebug.Logger.Log(e);
            }
        }

        /// <summary>
        /// Gets the frame section states.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="Combination">The combination.</param>
        /// <param name="TotalSteps">The total steps.</param>
        /// <param name="ParentKey">The parent key.</param>
        /// <returns></returns>
        public static List<FrameSectionState> GetFrameSectionStates(int AnalysisKey,
                                                     int Combination,
                                                     int TotalSteps,
                                                     int ParentKey)
        {
            // Returns every stored row for the section in database order, cut to the first
            // TotalSteps + 1. For example, TotalSteps 10 with 14 rows keeps 11, which are steps 0
            // to 10 when the rows arrive in step order. A failed query is logged and returns null.
            List<FrameSectionState> lista = null;
            try
            {
                lista = DBManagement.DatabaseManager.database.GetByFilter<FrameSectionState>(DBManagement.DatabaseBase.Tables.FrameSectionStates, new Dictionary<string, object>() { { "AnalysisKey", AnalysisKey },{ "Combination", Combination },{ "ParentKey", ParentKey } }).ToList();
                if (lista.Count > TotalSteps+1)
                    lista.RemoveRange(TotalSteps+1, lista.Count - (TotalSteps + 1));
            }
            catch (Exception e)
            {
                EventLoggerAndDebug.Logger.Log(e);
            }
            return lista;
        }

        /// <summary>
        /// Sets each section's Status, then copies its four beta factors into both the Cbeta and
        /// Tbeta arrays of the parent Frame at the section's position in SectionKeys. When CbetaY
        /// is still null, InitDiscontinuityParameters creates those arrays first.
        /// </summary>
        private static void UpdateFrameSectionStates(int AnalysisKey,
                                 int Combination,
                                 int Step,
                                 bool showWaitBar)
        {
            try
            {
                int numberOfelem = _collections.FrameSections.Count;
                if (numberOfelem > 0)
                {
                    int i = 0;
                    SendLogOnWindows("UpdateFrameSectionStates");
                    foreach (var state in DBManagement.DatabaseManager.database
                                               .GetByStep<FrameSectionState>(DBManagement.DatabaseBase.Tables.FrameSectionStates, AnalysisKey, Combination, Step))
                    {
                        if (ProgressAnalysisEvent != null)
                        {
                            double val = ((double)i) / ((double)numberOfelem);
                            if ((100 * val) % 1 == 0)
                            {
                                SendProgress(val);
                            }
                            i = i + 1;
                        }
                        if (_collections.FrameSections.Collection.ContainsKey(state.ParentKey))
                        {
                            FrameSection section = ((FrameSection)_collections.FrameSections.Get(state.ParentKey));
                            section.Status = state;
                            if (_collections.Frames.Collection.ContainsKey(section.ParentKey))
                            {
                                Frame f = _collections.Frames.Get(section.ParentKey).GetAs<Frame>();
                                if (f.CbetaY == null)
                                    f.InitDiscontinuityParameters();

                                // A section not listed in its frame's SectionKeys yields −1, and
                                // its betas are not copied, although its Status is already set.
                                int index = f.SectionKeys.IndexOf(section.Key);
                                if (index >= 0)
                                {
                                    f.CbetaX[index] = state.BetaX;
                                    f.CbetaY[index] = state.BetaY;
                                    f.CbetaZ[index] = state.BetaZ;
                                    f.CbetaT[index] = state.BetaT;

                                    f.TbetaX[index] = state.BetaX;
                                    f.TbetaY[index] = state.BetaY;
                                    f.TbetaZ[index] = state.BetaZ;
                                    f.TbetaT[index] = state.BetaT;
                                }
                            }
                        }
                        else
                        {
                            EventLoggerAndDebug.Logger.Log("Error in dbOutputManager>UpdateFrameStates: unable update Status of FrameSections. FrameSections (" + state.ParentKey.ToString() + ") not found");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                EventLoggerAndDebug.Logger.Log(e);
            }
        }

        /// <summary>
        /// Applies NodeCState rows to NodeC elements by ParentKey, always replacing Status and
        /// raising Umax.
        /// </summary>
        private static void UpdateNodeCStates(int AnalysisKey,
                                            int Combination,
                                            int Step,
                                            bool showWaitBar)
        {
            try
            {
                int numberOfelem = _collections.NodeC.Count;
                if (numberOfelem > 0)
                {
                    int i = 0;
                    SendLogOnWindows("UpdateNodeCStates");
                    foreach (var state in DBManagement.DatabaseManager.database
                                               .GetByStep<NodeCState>(DBManagement.DatabaseBase.Tables.NodeCStates, AnalysisKey, Combination, Step))
                    {
                        if (ProgressAnalysisEvent != null)
                        {
                            double val = ((double)i) / ((double)numberOfelem);
                            if ((100 * val) % 1 == 0)
                            {
                                SendProgress(val);
                            }
                            i = i + 1;
                        }
                        _collections.NodeC.Get(state.ParentKey).GetAs<Objects.ComputationalElements.NodeC>().Status = state;
                        SetUmax(state.U);
                    }
                }
            }
            catch (Exception e)
            {
                EventLoggerAndDebug.Logger.Log(e);
            }
        }

        #endregion Private Methods

        /// <summary>
        /// Gets the model point displacement.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="Combination">The combination.</param>
        /// <param name="ModelPointKey">The model point key.</param>
        /// <param name="dof">The dof.</param>
        /// <returns></returns>
        public static double[] GetDisplacementModelPoint(int AnalysisKey,
                                                         int Combination,
                                                         int ModelPointKey,
                                                         Vector3 dof,
                                                         WindowResponseTypeEnum responseType)
        {
            // Reads one row per stored step for the model point. It returns either the projection
            // onto dof or, when dof has zero length, the Euclidean magnitude. For example, U (0.3,
            // 0.4, 0) with dof (1, 0, 0) gives 0.3, and with a zero dof gives 0.5. dof is not
            // normalized, so (2, 0, 0) doubles the values.
            List<ModelPoint> modelPoints = null;

            modelPoints = DBManagement.DatabaseManager.database.GetByCombinationKey<ModelPoint>(DBManagement.DatabaseBase.Tables.DisplModelPoints, AnalysisKey, Combination, ModelPointKey).ToList();
            if (dof.Length() > 0)
            {
                switch (responseType)
                {
                    case WindowResponseTypeEnum.Displ:
                        return modelPoints.Select(x => x.U[0] * dof.X + x.U[1] * dof.Y + x.U[2] * dof.Z).ToArray();
                    case WindowResponseTypeEnum.Velocity:
                        return modelPoints.Select(x => x.V[0] * dof.X + x.V[1] * dof.Y + x.V[2] * dof.Z).ToArray();
                    case WindowResponseTypeEnum.Acceleration:
                        return modelPoints.Select(x => x.A[0] * dof.X + x.A[1] * dof.Y + x.A[2] * dof.Z).ToArray();
                    default:
                        break;
                }
            }
            else
            {
                switch (responseType)
                {
                    case WindowResponseTypeEnum.Displ:
                        return modelPoints.Select(x => Math.Sqrt(x.U[0] * x.U[0] + x.U[1] * x.U[1] + x.U[2] * x.U[2])).ToArray();
                    case WindowResponseTypeEnum.Velocity:
                        return modelPoints.Select(x => Math.Sqrt(x.V[0] * x.V[0] + x.V[1] * x.V[1] + x.V[2] * x.V[2])).ToArray();
                    case WindowResponseTypeEnum.Acceleration:
                        return modelPoints.Select(x => Math.Sqrt(x.A[0] * x.A[0] + x.A[1] * x.A[1] + x.A[2] * x.A[2])).ToArray();
                    default:
                        break;
                }
            }

            // Reached only for a response type other than Displ, Velocity or Acceleration.
            return null;
        }

        /// <summary>
        /// Gets the reaction sum.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="Combination">The combination.</param>
        /// <param name="dof">The block vector rappresenting the versor of reaction.</param>
        /// <returns></returns>
        public static double[] GetReactionSums(int AnalysisKey, int Combination, Vector3 dof)
        {
            // Same projection rule as GetDisplacementModelPoint, applied to the first three
            // components of each ReactionSum row's R.
            var list = GetReactionsSums(AnalysisKey, Combination);

            if (dof.Length() > 0)
            {
                return list.Select(x => x.R[0] * dof.X + x.R[1] * dof.Y + x.R[2] * dof.Z).ToArray();
            }

            var rx = list.Select(x => x.R[0]);                //x.R[0]
            var ry = list.Select(x => x.R[1]);                //x.R[1]
            var rz = list.Select(x => x.R[2]);                //x.R[2]

            var srx = rx.ToArray();
            var sry = ry.ToArray();
            var srz = rz.ToArray();

            // Magnitude per step. For example, R (3, 0, 4) gives √(9 + 0 + 16) = 5; no reaction
            // rows give an empty array.
            int n = srx.Count();
            double[] sr = new double[n];
            for (int i = 0; i < n; i++)
                sr[i] = Math.Sqrt(srx[i] * srx[i] + sry[i] * sry[i] + srz[i] * srz[i]);

            return sr;
        }

        /// <summary>
        /// One ReactionSum row per stored step. Both the reaction series and the energy getters
        /// below read these rows.
        /// </summary>
        private static List<ReactionSum> GetReactionsSums(int AnalysisKey, int Combination)
        {
            return DBManagement.DatabaseManager.database.GetByCombination<ReactionSum>(DBManagement.DatabaseBase.Tables.ReactionSumStates, AnalysisKey, Combination).ToList();
        }

        /// <summary>
        /// Gets the total energy.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="Combination">The combination.</param>
        /// <returns></returns>
        public static double[] GetTotalEnergy(int AnalysisKey, int Combination)
        {
            // Energy series from the Et column, one value per ReactionSum row.
            return GetReactionsSums(AnalysisKey, Combination).Select(x => x.Et).ToArray();
        }

        /// <summary>
        /// Gets the elastic energy.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="Combination">The combination.</param>
        /// <returns></returns>
        private static double[] GetElasticEnergy(int AnalysisKey, int Combination)
        {
            return GetReactionsSums(AnalysisKey, Combination).Select(x => x.Eel).ToArray();
        }

        /// <summary>
        /// Gets the plastic energy.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="Combination">The combination.</param>
        /// <returns></returns>
        private static double[] GetPlasticEnergy(int AnalysisKey, int Combination)
        {
            return GetReactionsSums(AnalysisKey, Combination).Select(x => x.Ed).ToArray();
        }

        /// <summary>
        /// Gets the inertial energy.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="Combination">The combination.</param>
        /// <returns></returns>
        private static double[] GetInertialEnergy(int AnalysisKey, int Combination)
        {
            return GetReactionsSums(AnalysisKey, Combination).Select(x => x.Ei).ToArray();
        }

        /// <summary>
        /// Gets the damping energy.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="Combination">The combination.</param>
        /// <returns></returns>
        private static double[] GetDampingEnergy(int AnalysisKey, int Combination)
        {
            return GetReactionsSums(AnalysisKey, Combination).Select(x => x.Evd).ToArray();
        }

        /// <summary>
        /// Returns the first row of the analysis whose ParentAnalysisKey matches, or null when none
        /// does.
        /// </summary>
        public static InverseTriangularValues GetInverseTriangularValues(int AnalysisKey, int ParentAnalysisKey)
        {
            return DBManagement.DatabaseManager.database.GetByAnalysisKey<InverseTriangularValues>(DBManagement.DatabaseBase.Tables.InverseTriangularValues, AnalysisKey).Where(o => o.ParentAnalysisKey == ParentAnalysisKey).FirstOrDefault();
        }

        /// <summary>
        /// Gets the modal values.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="Combination">The combination.</param>
        /// <param name="IdModo">The identifier modo.</param>
        /// <returns>
        /// count
        /// </returns>
        private static ModalValues GetModalValues(int AnalysisKey,
                                          int Combination,
                                          int IdModo)
        {
            // Modes are ordered by Wn ascending, and IdModo is a 1-based position in that order.
            // For example, IdModo 2 returns the row with the second-smallest Wn, with Step set to
            // 2 and Combination and AnalysisKey set to the arguments. Those fields are written on
            // the returned row object itself.
            var result = DBManagement.DatabaseManager.database.GetByAnalysisKey<ModalValues>(DBManagement.DatabaseBase.Tables.ModalValues, AnalysisKey).OrderBy(mv => mv.Wn).ToList();
            // IdModo larger than the number of modes returns null. IdModo 0 returns an empty
            // record with Step 0, and a negative IdModo takes the same branch, since Count >
            // IdModo − 1 still holds.
            if (result != null && result.Count() > IdModo - 1)
            {
                if (IdModo > 0)
                {
                    var val = result[IdModo - 1];
                    val.Combination = Combination;
                    val.AnalysisKey = AnalysisKey;
                    val.Step = IdModo;
                    return val;
                }
                else
                    return new ModalValues() { Step = 0, Combination = Combination, AnalysisKey = AnalysisKey };//Nessuna forzante
            }
            return null;
        }

        /// <summary>
        /// Gets the modal shape values.
        /// </summary>
        /// <param name="AnalysisKey">The analysis key.</param>
        /// <param name="Combination">The combination.</param>
        /// <param name="IdModo">The identifier modo.</param>
        /// <returns>
        /// count
        /// </returns>
        private static IEnumerable<ModalShapeValues> GetModalShapeValues(int AnalysisKey,
                                                                 int Combination,
                                                                 int IdModo)
        {
            // Checks that a ModalValues row exists with Step equal to IdModo, then reads the shape
            // rows for that Step. Selection is by stored Step, not by the Wn order used in
            // GetModalValues. Null when no such row exists.
            var list = DBManagement.DatabaseManager.database.GetByStep<ModalValues>(DBManagement.DatabaseBase.Tables.ModalValues, AnalysisKey, Combination, IdModo);

            if (list == null || list.Count() == 0)
                return null;

            int Step =  list.First().Step;

            return DBManagement.DatabaseManager.database.GetByStep<ModalShapeValues>(DBManagement.DatabaseBase.Tables.ModalShapeValues, AnalysisKey, Combination, Step);
        }
    }
}
