/*
 * Prepares and drives a finite-element solve on the Model singleton. PrepareModel and
 * PrepareModel_Nuovo extract material data, initialise elements and interfaces, and number the
 * global degrees of freedom through ComputeAff. PrepareMatrices then builds the sparsity masks of
 * K and M and symbolically factorizes K. During an analysis, PrepareModelForAnalysis, PrepareK,
 * AssembleKtang, AssembleLoad, formUnbalance and updateDomain compute, assemble and factorize the
 * stiffness matrix, and they build load and unbalance vectors in the shared LinearSystem p.LS. The
 * static vectors Ptarget, Fext, Pq, Pq_prev and Pvert and the per-gdl list AffElements carry state
 * from one call to the next. Log and progress messages go out through the two static events or
 * through the Program passed in.
 */
namespace SolverRuntime
{
    using MatrixManager;
    using Microsoft.Xna.Framework;
    using ModelLibrary;
    using Objects;
    using Objects.Analyses;
    using Objects.ComputationalElements;
    using Objects.ElementStates;
    using Objects.Loads;
    using Objects.Section;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using UtilityLibrary;
    using UtilityLibrary.Matematics;
    using UtilityLibrary.Tipi;

    /// <summary>
    /// Classe di metodi statici per la gestione di un oggetto di tipo Model
    /// </summary>
    public static class ModelManager
    {
        /// <summary>
        /// EventHandler per la gestione del log
        /// </summary>
        /// <param name="Val">Messaggio nel formato stringa </param>
        public delegate void LogAnalysisEventHandler(string Val);

        /// <summary>
        /// EventHandler progressione di ciclo
        /// </summary>
        /// <param name="Val">Valore della percentuale di progressione </param>
        public delegate void ProgressAnalysisEventHandler(double Val);

        /// <summary>
        /// Vettore applicato ai nodi del modello
        /// </summary>
        private static Vector _Ptarget = new Vector();

        /// <summary>
        /// Vettore esterno applicato alla struttura
        /// </summary>
        private static Vector _Fext = new Vector();

        /// <summary> 
        /// Vettore dei pesi applicato alla struttura nelle analisi modali.
        /// Ovvero vettore spostamento iniziale.
        /// </summary>
        public static Vector Pvert;

        /// <summary>
        /// Event per la gestione del log
        /// </summary>
        public static event LogAnalysisEventHandler LogAnalysisEvent;

        /// <summary>
        /// Event per la gestione del log
        /// </summary>
        /// <param name="Val">Messaggio nel formato stringa.</param>
        internal static void LogAnalysisEvent_RaiseEvent(string Val)
        {
            // When no handler is subscribed the event field is null, so the message is dropped
            // instead of raising a NullReferenceException.
            if (LogAnalysisEvent != null)
            {
                LogAnalysisEvent(Val);
            }
        }

        /// <summary>
        /// Event progressione di ciclo
        /// </summary>
        public static event ProgressAnalysisEventHandler ProgressAnalysisEvent;

        /// <summary>
        /// Event progressione di ciclo
        /// </summary>
        /// <param name="Val">Valore della percentuale di progressione.</param>
        internal static void ProgressAnalysisEvent_RaiseEvent(double Val)
        {
            // Same guard as the log event: with no subscriber the progress value is discarded.
            if (ProgressAnalysisEvent != null)
            {
                ProgressAnalysisEvent(Val);
            }
        }

        // P E R   U T I L I Z Z O   E S T E R N O
        /// <summary>
        /// Vettore esterno applicato alla struttura
        /// </summary>
        public static Vector Fext
        {
            get { return _Fext; }
            set { _Fext = value; }
        }

        /// <summary>
        /// Vettore applicato ai nodi del modello
        /// </summary>
        public static Vector Ptarget
        {
            get { return _Ptarget; }
            internal set { _Ptarget = value; }
        }

        /// <summary>
        /// Vettore di pseudocarico in direzioe x (gravità) utilizzato per l'analisi pdelta
        /// </summary>
        public static Vector Pq { get; internal set; }

        /// <summary>
        /// Vettore di pseudocarico in direzioe x (gravità) utilizzato per l'analisi pdelta al passo precedente
        /// </summary>
        public static Vector Pq_prev { get; internal set; }

        /// <summary>
        /// Disattiva il valore della massa aggiuntiva presente nell'oggetti smorzamento.
        /// Coam per esempio nel caso in cui si noti troppa instabilità.
        /// </summary>
        public static bool Add_M_a = true;

        /// <summary>
        /// Disattiva il valore dello smorzamento aggiuntivo presente nell'oggetti smorzamento.
        /// Coam per esempio nel caso in cui si noti troppa instabilità.
        /// </summary>
        public static bool Add_C_v = true;

        /// <summary>
        /// Lista di elementi di calcolo per gdl
        /// </summary>
        public static List<List<ComputationalElement>> AffElements = null;

        #region METODI

        /// <summary>
        /// Crea una lista di dimensione pari ai gdl del problema ed associa
        /// a ciascun valore di tipo List<ComputationalElement> la lista di
        /// tutti gli elementi di calcolo che impattano al gdl in questione.
        /// </summary>
        /// <param name="collections">Raccoltà degli elementi del modello</param>
        /// <param name="N">Numero totale dei gradi di libertà del problema</param>
        public static void SetAffElements(Collections collections, int N)
        {
            // AffElements is indexed from zero, while the gdl numbers stored in afference matrices
            // start at one; hence gdl - 1 below. The list is pre-sized to N empty lists, so a gdl
            // above N makes the indexer throw ArgumentOutOfRangeException.
            AffElements = new List<List<ComputationalElement>>(N);
            for (int i = 0; i < N; i++)
            {
                AffElements.Add(new List<ComputationalElement>());
            }

            // Elements come from the Model singleton and include the DynamicOrStatic flag on top
            // of All. Each one is listed under every gdl that any of its afference matrices
            // touches.
            foreach (ComputationalElement e in Model.GetIstance().GetComputationalElements(ComputationalElementsFlags.All | ComputationalElementsFlags.DynamicOrStatic))
            {
                //Verifica iniziale sull'afference effettuata sperimentalmente
                //Non è noto il motivo (input del programma)
                for (int i = 0; i < e.Aff.Count; i++)
                {
                    // Null slots are replaced in place, inside the element's own Aff list. Later
                    // readers of e.Aff, and the loop just below, therefore see an empty
                    // AfferenceMatrix instead of null.
                    if (e.Aff[i] == null)
                    {
                        e.Aff[i] = new AfferenceMatrix();
                    }
                }

                foreach (AfferenceMatrix aff in e.Aff)
                {
                    foreach (int gdl in aff.Gdl)
                    {
                        // The Contains check keeps an element only once per gdl, even when two
                        // afference matrices of the same element share a gdl. Example: Aff[0].Gdl
                        // = {5} and Aff[1].Gdl = {5} leave the element once in AffElements[4].
                        // Contains is a linear scan of that gdl's list.
                        if (AffElements[gdl - 1].Contains(e) == false)
                        {
                            AffElements[gdl - 1].Add(e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Esegue le operazioni preliminari di inizializzazione degli elementi di calcolo.
        /// </summary>
        internal static void PreliminaryOperations()
        {
            // The parallel branch passes false as the first argument of Init and the serial branch
            // passes true. Switching DefaultValues.SolverParallel therefore changes the call
            // itself, not just the scheduling.
            if (DefaultValues.SolverParallel)
            {
                Parallel.ForEach(Model.GetIstance().GetComputationalElements(ComputationalElementsFlags.All),
                    e =>
                    {
                        e.Init(false, true);
                    });
            }
            else
            {
                foreach (ComputationalElement e in Model.GetIstance().GetComputationalElements(ComputationalElementsFlags.All))
                {
                    e.Init(true, true);
                }
            }
        }

        /// <summary>
        /// Inizializza gli oggetti di status di ciascun elemento di calcolo.
        /// </summary>
        internal static void InitStatusObjects(Program p, Collections Collections)
        {
            // eo runs action on every element of a typed dictionary in parallel. It returns before
            // logging when the dictionary is empty, so empty collections produce no message and no
            // division by zero. Progress is reported as the fraction of elements done, between 0
            // and 1.
            void eo<T>(string title, Dictionary<int, T> elements, Action<ComputationalElement> action) where T : ComputationalElement
            {
                int N = elements.Count;
                if (N == 0) return;

                LogAnalysisEvent_RaiseEvent("Initialize Status: " + title);

                int index = 0;
                object oLock = new object();
                DateTime dtLast = DateTime.Now;
                Parallel.ForEach(elements.Values, e =>
                {
                    action(e);

                    // index and dtLast are locals captured by every worker thread. The lock makes
                    // the increment and the timestamp comparison one step, so no count is lost and
                    // two threads cannot both report the same interval.
                    lock (oLock)
                    {
                        ++index;
                        var dtNow = DateTime.Now;
                        // Progress is throttled to at most one event every two seconds. Example:
                        // 10000 quads processed over 5 s raise about two events, and a collection
                        // finished within 2 s raises none.
                        if ((dtNow - dtLast).TotalSeconds > 2)
                        {
                            dtLast = dtNow;
                            // Log messages here go through the static LogAnalysisEvent, while
                            // progress goes through the Program instance passed as p.
                            p.ProgressAnalysisEvent_RaiseEvent((double)index / N);
                        }
                    }
                });
            }

            // ep repeats eo for dictionaries of BaseObject. eo's constraint T :
            // ComputationalElement cannot accept such a dictionary, and FrameSections.Collection
            // is one.
            void ep(string title, Dictionary<int, BaseObject> elements, Action<BaseObject> action)
            {
                int N = elements.Count;
                if (N == 0) return;

                LogAnalysisEvent_RaiseEvent("Initialize Status: " + title);

                int index = 0;
                object oLock = new object();
                DateTime dtLast = DateTime.Now;
                Parallel.ForEach(elements.Values, e =>
                {
                    action(e);

                    lock (oLock)
                    {
                        ++index;
                        var dtNow = DateTime.Now;
                        if ((dtNow - dtLast).TotalSeconds > 2)
                        {
                            dtLast = dtNow;
                            p.ProgressAnalysisEvent_RaiseEvent((double)index / N);
                        }
                    }
                });
            }

            // Quads, trusses, frames, slabs, restraints and both interface kinds also get a new F
            // vector of length GetDimAffTot(). Vertices, solids and fibers only get a new state
            // object.
            eo("Quads", Collections.Quads.Collection, e =>
                {
                    ((Quad)e).Status = new QuadState((Quad)e);
                    e.F = new Vector(e.GetDimAffTot());
                });
            eo("Vertices", Collections.Vertices.Collection, e => ((Vertex)e).Status = new VertexState());
            eo("Solids", Collections.Solids.Collection, e => ((Solid)e).Status = new SolidState());
            eo("Fibers", Collections.Fibers.Collection, e => ((Fiber)e).Status = new FiberState());
            eo("Trusses", Collections.Truss.Collection, e =>
                {
                    ((Truss)e).Status = new TrussState((Truss)e);
                    e.F = new Vector(e.GetDimAffTot());
                });
            eo("Frames", Collections.Frames.Collection, e =>
                {
                    Frame frame = (Frame)e;
                    // Pn gets NSections + 1 entries; for example, 4 sections give 5 values.
                    // InitDiscontinuityParameters is called after the new FrameState is assigned,
                    // and F is sized last.
                    frame.Status = new FrameState(frame, true);
                    frame.Pn = new double[frame.NSections + 1];
                    frame.InitDiscontinuityParameters();
                    frame.F = new Vector(e.GetDimAffTot());
                });
            eo("Slabs", Collections.Slabs.Collection, e =>
                {
                    ((Slab)e).Status = new SlabState();
                    e.F = new Vector(e.GetDimAffTot());
                });
            eo("Restraints", Collections.Restraints.Collection, e =>
                {
                    ((Restraint)e).Status = new RestraintState();
                    e.F = new Vector(e.GetDimAffTot());
                });
            eo("Interface", Collections.Interfaces.Collection, e =>
                {
                    Interface _interface = e.GetAs<Interface>();
                    _interface.Status = new InterfaceState(_interface, true);
                    e.F = new Vector(e.GetDimAffTot());
                });
            eo("InterfaceMF", Collections.InterfacesMF.Collection, e =>
            {
                var _interface = e.GetAs<InterfaceMF>();
                // InterfaceStateMF is built with false, whereas the plain InterfaceState above
                // receives true.
                _interface.Status = new InterfaceStateMF(_interface, false);
                e.F = new Vector(e.GetDimAffTot());
            });

            // Frame section states are created last, after every element collection, through the
            // BaseObject variant ep.
            ep("FrameSectionState", Collections.FrameSections.Collection, e => ((FrameSection)e).Status = new FrameSectionState());
        }

        /// <summary>
        /// Assembla la matrice dei dof.
        /// </summary>
        /// <param name="prog">Interfaccia di sintesi del programma di calcolo.</param>
        /// <param name="Collections">Elenco delle raccolte di oggetti di tipo modello.</param>
        /// <returns>La matrice dei dof.</returns>
        internal static double[,] ComputeDofMatrix(Program prog, ref Collections Collections, int _gdl)
        {
            // Builds a _gdl × 3 matrix in which only rows belonging to quads are marked. Row r
            // carries a 1 in column c when r is the quad's c-th dof counted from the first gdl of
            // Aff[0]. Example: first gdl 10 (one-based) sets ret[9,0], ret[10,1] and ret[11,2].
            // Every other row stays zero.
            double[,] ret = new double[_gdl, 3];
            int qCount = Collections.Quads.Count;
            double index = 0;
            foreach (Quad elem in Collections.Quads.Collection.Values)
            {
                // This assumes the quad's three marked dofs are consecutive, starting at the first
                // gdl of its first afference matrix.
                int firstDof = elem.Aff[0].Read_Gdl(0) - 1;
                ret[firstDof, 0] = 1;
                ret[firstDof + 1, 1] = 1;
                ret[firstDof + 2, 2] = 1;
                prog.ProgressAnalysisEvent_RaiseEvent((int)(++index / qCount));
            }

            return ret;
        }

        /// <summary>
        /// Calcola, assembla e fattorizza la matrice di rigidezza tangente.
        /// </summary>
        /// <param name="p">Programma interfaccia di analisi.</param>
        /// <param name="Collections">Collezione dei modelli.</param>
        /// <param name="alfa">Moltiplicatore della matrice di rigidezza.</param>
        /// <param name="setZero">Indica se asserire la matrice alla nulla per ogni operazione.</param>
        /// <returns>L'esito della soluzione del sistema.</returns>
        internal static int AssembleKtang(Program p, Collections Collections, double alfa, bool setZero = true)
        {
            // Recomputes element stiffness silently, assembles it into p.LS, then factorizes and
            // solves. With setZero false the new contributions are summed onto what LS.K already
            // holds instead of replacing it.
            ComputeK(p, Collections, false, alfa);
            AssembleK(p, false, setZero);

            // Only the numeric phase runs here; the symbolic factorization it builds on is done
            // once in PrepareMatrices, which must therefore have run first. The result of Solve is
            // returned unchanged, and callers treat 0 as success.
            p.LS.numericFactorization();
            
            return p.LS.Solve();
        }

        /// <summary>
        /// Computa la matrice tangente per le analisi non lineari a controllo di spostamento.
        /// </summary>
        /// <param name="prog">Interfaccia di sintesi del programma di calcolo.</param>
        /// <param name="Collections">Elenco delle raccolte di oggetti di tipo modello.</param>
        /// <param name="UImsg">Indica se scrivere il messaggio nell'interfaccia utente.</param>
        /// <param name="alfa">Moltiplicatore della matrice di rigidezza. Posto di default pari a uno.</param>
        internal static void ComputeK(Program prog, Collections Collections, bool UImsg = true, double alfa = 1)
        {
            // eu mirrors eo, but the log line is written only when UImsg is true. Progress is
            // still raised every two seconds in either case.
            void eu<T>(string title, Dictionary<int, T> elements, Action<ComputationalElement> action) where T : ComputationalElement
            {
                int totCount = elements.Count;
                if (totCount == 0) return;

                if (UImsg) LogAnalysisEvent_RaiseEvent("ComputeK: " + title);

                int index = 0;
                object oLock = new object();
                DateTime dtLast = DateTime.Now;
                Parallel.ForEach(elements.Values, e =>
                {
                    action(e);

                    lock (oLock)
                    {
                        ++index;
                        var dtNow = DateTime.Now;
                        if ((dtNow - dtLast).TotalSeconds > 2)
                        {
                            dtLast = dtNow;
                            prog.ProgressAnalysisEvent_RaiseEvent((double)index / totCount);
                        }
                    }
                });
            }

            // Parallel order: Interfaces, Quads, Frames, Truss, Slab. Each eu call blocks until
            // its collection is done, so collections never overlap. Frames go through
            // FrameOperations.ComputeK instead of an element method.
            if (DefaultValues.SolverParallel)
            {
                eu("Interfaces", Collections.Interfaces.Collection, e => e.ComputeK(alfa));
                eu("Quads", Collections.Quads.Collection, e => e.ComputeK(alfa));
                eu("Frames", Collections.Frames.Collection, e => ModelManagement.ComputationalElementsOperations.FrameOperations.ComputeK((Frame)e, alfa));
                eu("Truss", Collections.Truss.Collection, e => e.ComputeK(alfa));
                eu("Slab", Collections.Slabs.Collection, e => e.ComputeK(alfa));
            }
            else
            {
                // The serial branch handles Interfaces, Quads, Truss, Frames and then Slabs. An
                // empty collection skips its loop, so the division inside never runs with total 0.
                double index = 0;
                int total = Collections.Interfaces.Count;

                if (UImsg) prog.LogAnalysisEvent_RaiseEvent("ComputeK: Interfaces [" + total.ToString() + "]");
                
                foreach (Interface elem in Collections.Interfaces.Collection.Values)
                {
                    elem.ComputeK(alfa);
                    
                    if (UImsg) prog.ProgressAnalysisEvent_RaiseEvent((int)(++index / total));
                }

                index = 0;
                total = Collections.Quads.Count;
                
                if (UImsg) prog.LogAnalysisEvent_RaiseEvent("ComputeK: Quads [" + total.ToString() + "]");
                
                foreach (Quad elem in Collections.Quads.Collection.Values)
                {
                    elem.ComputeK(alfa);
                    
                    if (UImsg) prog.ProgressAnalysisEvent_RaiseEvent((int)(++index / total));
                }

                index = 0;
                total = Collections.Truss.Count;
                
                if (UImsg) prog.LogAnalysisEvent_RaiseEvent("ComputeK: Truss [" + total.ToString() + "]");
                
                foreach (Truss elem in Collections.Truss.Collection.Values)
                {
                    elem.ComputeK(alfa);
                    
                    if (UImsg) prog.ProgressAnalysisEvent_RaiseEvent((int)(++index / total));
                }

                index = 0;
                total = Collections.Frames.Count;
                
                if (UImsg) prog.LogAnalysisEvent_RaiseEvent("ComputeK: Frame [" + total.ToString() + "]");
                
                foreach (Frame elem in Collections.Frames.Collection.Values)
                {
                    ModelManagement.ComputationalElementsOperations.FrameOperations.ComputeK(elem, alfa);
                    
                    if (UImsg) prog.ProgressAnalysisEvent_RaiseEvent((int)(++index / total));
                }

                index = 0;
                total = Collections.Slabs.Count;
                
                if (UImsg) prog.LogAnalysisEvent_RaiseEvent("ComputeK: Frame [" + total.ToString() + "]");
                
                foreach (Slab elem in Collections.Slabs.Collection.Values)
                {
                    elem.ComputeK(alfa);
                    
                    if (UImsg) prog.ProgressAnalysisEvent_RaiseEvent((int)(++index / total));
                }
            }
        }

        /// <summary>
        /// Computa la matrice tangente iniziale per le analisi non lineari a controllo di spostamento.
        /// </summary>
        /// <param name="prog">Interfaccia di sintesi del programma di calcolo.</param>
        /// <param name="Collections">Elenco delle raccolte di oggetti di tipo modello.</param>
        /// <param name="UImsg">Indica se scrivere il messaggio nell'interfaccia utente.</param>
        internal static void ComputeKo(Program prog, Collections Collections, bool UImsg = true)
        {
            // Copies each frame section's current K into Ko; with no frame sections nothing
            // happens. PrepareK calls this right after ComputeK, so Ko holds the section stiffness
            // computed at that point.
            int total = Collections.FrameSections.Count;
            if (total > 0)
            {
                double index = 0;
                if (UImsg) prog.LogAnalysisEvent_RaiseEvent("ComputeKo: FrameSections [" + total.ToString() + "]");
                foreach (FrameSection elem in Collections.FrameSections.Collection.Values)
                {
                    elem.Ko.CopyFrom(elem.K);
                    if (UImsg) prog.ProgressAnalysisEvent_RaiseEvent((int)(++index / total));
                }
            }
        }

        /// <summary>
        /// Esegue l'assemblaggio della matrice di rigidezza globale.
        /// </summary>
        /// <param name="p">Interfaccia di sintesi del programma di calcolo.</param>
        /// <param name="UImsg">Indica se scrivere il messaggio nell'interfaccia utente.</param>
        internal static void AssembleK(Program p, bool UImsg = true, bool setZero = true)
        {
            // With setZero false the previous matrix values stay, and every element adds its block
            // on top. AssembleKtang relies on this when called with setZero false.
            if (setZero) p.LS.SetZero();

            // Elements are read from the Model singleton, not from a parameter, so only the
            // singleton's collections are assembled.
            Collections Collections = Model.GetIstance().Collections;

            int total;
            double index = 0;

            // Assembly is serial and follows the order Quads, Interfaces, Truss, Frames, Slabs;
            // every element writes into the same p.LS. An empty collection is skipped with no log
            // line.
            total = Collections.Quads.Count;
            if (total > 0)
            {
                if (UImsg) p.LogAnalysisEvent_RaiseEvent("AssembleK: Quads [" + total.ToString() + "]");
                foreach (Quad elem in Collections.Quads.Collection.Values)
                {
                    elem.AssembleK(p.LS);
                    // Progress here is a floating fraction. Example: the 3rd of 4 quads reports
                    // 0.75.
                    if (UImsg) p.ProgressAnalysisEvent_RaiseEvent(++index / total);
                }
            }

            index = 0;
            total = Collections.Interfaces.Count;
            if (total > 0)
            {
                if (UImsg) p.LogAnalysisEvent_RaiseEvent("AssembleK: Interfaces [" + total.ToString() + "]");
                foreach (Interface elem in Collections.Interfaces.Collection.Values)
                {
                    elem.AssembleK(p.LS);
                    if (UImsg) p.ProgressAnalysisEvent_RaiseEvent(++index / total);
                }
            }

            index = 0;
            total = Collections.Truss.Count;
            if (total > 0)
            {
                if (UImsg) p.LogAnalysisEvent_RaiseEvent("AssembleK: Truss [" + total.ToString() + "]");
                foreach (Truss elem in Collections.Truss.Collection.Values)
                {
                    elem.AssembleK(p.LS);
                    if (UImsg) p.ProgressAnalysisEvent_RaiseEvent(++index / total);
                }
            }

            index = 0;
            total = Collections.Frames.Count;
            if (total > 0)
            {
                if (UImsg) p.LogAnalysisEvent_RaiseEvent("AssembleK: frame [" + total.ToString() + "]");

                foreach (Frame elem in Collections.Frames.Collection.Values)
                {
                    elem.AssembleK(p.LS);
                    if (UImsg) p.ProgressAnalysisEvent_RaiseEvent(++index / total);
                }
            }

            index = 0;
            total = Collections.Slabs.Count;
            if (total > 0)
            {
                if (UImsg) p.LogAnalysisEvent_RaiseEvent("AssembleK: slab [" + total.ToString() + "]");

                foreach (Slab elem in Collections.Slabs.Collection.Values)
                {
                    elem.AssembleK(p.LS);
                    if (UImsg) p.ProgressAnalysisEvent_RaiseEvent(++index / total);
                }
            }
        }

        /// <summary>
        /// Esegue l'assemblaggio della matrice di smorzamento non classico.
        /// </summary>
        /// <param name="LS">Linear System.</param>
        internal static void AssembleNonClassicC(LinearSystem LS)
        {
            // Every element flagged DynamicOrStatic adds its damping block to LS. Nothing is
            // cleared first, so contributions add to whatever LS already holds.
            foreach (ComputationalElement _element in Model.GetIstance().GetComputationalElements(ComputationalElementsFlags.DynamicOrStatic))
            {
                _element.AssembleC(LS);
            }            
        }

        /// <summary>
        /// Esegue il calcolo delle maschera di rigidezza.
        /// </summary>
        /// <param name="p">Interfaccia di sintesi del programma di calcolo.</param>
        /// <param name="Collections">Elenco delle raccolte di oggetti di tipo modello.</param>
        /// <param name="dynamic">Analisi dinamica</param>
        internal static bool ComputeMaskK(Program p, Collections Collections, bool dynamic)
        {
            // Without a linear system there is no mask to fill. PrepareMatrices turns this false
            // into return code 1.
            if (p.LS == null)
            {
                return false;
            }

            var LS = p.LS;
            // MaskK is the sparsity pattern of LS.K, and every element below writes the positions
            // it touches into it.
            MaskMatrix MaskK = LS.K.Mask;
            EventLoggerAndDebug.Logger.Log("ComputeMaskK begin", EventLoggerAndDebug.DebugLevel.Debug);
            var start = DateTime.Now;

            bool useParallel = DefaultValues.useParallelForMaskMatrix;

            try
            {
                // After clearing, every diagonal position is set, so each row has at least its
                // diagonal even when no element touches that gdl. Example: Gdl 3 gives (0,0),
                // (1,1) and (2,2).
                MaskK.SetNull();
                for (int i = 0; i < MaskK.Gdl; i++)
                {
                    MaskK.Set(i, i);
                }

                // Both branches visit Quads, Truss, Frame, Slab, Interfaces and InterfacesMF in
                // that order. Frames and InterfacesMF go through their Operations classes. The
                // switch is DefaultValues.useParallelForMaskMatrix, not SolverParallel.
                if (useParallel)
                {
                    p.LogAnalysisEvent_RaiseEvent("ComuputeMaskK: Quads");
                    Parallel.ForEach(Collections.Quads.Collection.Values,
                        e => e.ComputeMaskK(MaskK));

                    p.LogAnalysisEvent_RaiseEvent("ComuputeMaskK: Truss");
                    Parallel.ForEach(Collections.Truss.Collection.Values,
                        e => e.ComputeMaskK(MaskK));

                    p.LogAnalysisEvent_RaiseEvent("ComuputeMaskK: Frame");
                    Parallel.ForEach(Collections.Frames.Collection.Values,
                        e => ModelManagement.ComputationalElementsOperations.FrameOperations.ComputeMaskK(MaskK, e));

                    p.LogAnalysisEvent_RaiseEvent("ComuputeMaskK: Slab");
                    Parallel.ForEach(Collections.Slabs.Collection.Values,
                        e => e.ComputeMaskK(MaskK));

                    p.LogAnalysisEvent_RaiseEvent("ComuputeMaskK: Interfaces");
                    Parallel.ForEach(Collections.Interfaces.Collection.Values,
                        e => e.ComputeMaskK(MaskK));

                    p.LogAnalysisEvent_RaiseEvent("ComuputeMaskK: InterfacesMF");
                    Parallel.ForEach(Collections.InterfacesMF.Collection.Values,
                        e => ModelManagement.ComputationalElementsOperations.InterfaceMFOperations.ComputeMaskK(MaskK, e));

                    // For dynamic runs the mass matrix is built first, and every stored entry of M
                    // is copied into MaskK. K's pattern then covers every position where M has an
                    // entry.
                    if (dynamic)
                    {
                        ComputeM(p, Collections, true);

                        // M is read in compressed form: column i owns entries GetAp(i) up to, but
                        // excluding, GetAp(i+1), and GetAi(j) gives each entry's row. Example:
                        // Ap(i) = 4 and Ap(i+1) = 6 add rows Ai(4) and Ai(5) to column i.
                        Parallel.For(0, p.Gdl, i =>
                        {
                            int first = p.LS.M.GetAp(i);
                            int last = p.LS.M.GetAp(i + 1);
                            for (int j = first; j < last; j++)
                            {
                                MaskK.Set(i, p.LS.M.GetAi(j));
                            }
                        }
                        );
                    }
                }
                else
                {
                    p.LogAnalysisEvent_RaiseEvent("ComuputeMaskK: Quads");
                    int index = 0;
                    int totCount = Collections.Quads.Count;
                    foreach (var e in Collections.Quads.Collection.Values)
                    {
                        e.ComputeMaskK(MaskK);
                        p.ProgressAnalysisEvent_RaiseEvent(++index / totCount);
                    }

                    p.LogAnalysisEvent_RaiseEvent("ComuputeMaskK: Truss");
                    index = 0;
                    totCount = Collections.Truss.Count;
                    foreach (var e in Collections.Truss.Collection.Values)
                    {
                        e.ComputeMaskK(MaskK);
                        p.ProgressAnalysisEvent_RaiseEvent(++index / totCount);
                    }

                    p.LogAnalysisEvent_RaiseEvent("ComuputeMaskK: Frame");
                    index = 0;
                    totCount = Collections.Frames.Count;
                    foreach (var e in Collections.Frames.Collection.Values)
                    {
                        ModelManagement.ComputationalElementsOperations.FrameOperations.ComputeMaskK(MaskK, e);
                        p.ProgressAnalysisEvent_RaiseEvent(++index / totCount);
                    }

                    p.LogAnalysisEvent_RaiseEvent("ComuputeMaskK: Slab");
                    index = 0;
                    totCount = Collections.Slabs.Count;
                    foreach (var e in Collections.Slabs.Collection.Values)
                    {
                        e.ComputeMaskK(MaskK);
                        p.ProgressAnalysisEvent_RaiseEvent(++index / totCount);
                    }

                    p.LogAnalysisEvent_RaiseEvent("ComuputeMaskK: Interfaces");
                    index = 0;
                    totCount = Collections.Interfaces.Count;
                    foreach (var e in Collections.Interfaces.Collection.Values)
                    {
                        e.ComputeMaskK(MaskK);
                        p.ProgressAnalysisEvent_RaiseEvent(++index / totCount);
                    }

                    p.LogAnalysisEvent_RaiseEvent("ComuputeMaskK: InterfacesMF");
                    index = 0;
                    totCount = Collections.InterfacesMF.Count;
                    foreach (var e in Collections.InterfacesMF.Collection.Values)
                    {
                        ModelManagement.ComputationalElementsOperations.InterfaceMFOperations.ComputeMaskK(MaskK, e);
                        p.ProgressAnalysisEvent_RaiseEvent(++index / totCount);
                    }

                    if (dynamic)
                    {
                        ComputeM(p, Collections, true);
                        for (int i = 0; i < p.Gdl; i++)
                        {
                            int first = p.LS.M.GetAp(i);
                            int last = p.LS.M.GetAp(i + 1);
                            for (int j = first; j < last; j++)
                            {
                                MaskK.Set(i, p.LS.M.GetAi(j));
                            }
                        }
                    }
                }

                // The elapsed-time line is logged only when every step succeeded.
                EventLoggerAndDebug.Logger.Log(string.Format("ComputeMaskK end, time: {0}s", (DateTime.Now - start).TotalSeconds), EventLoggerAndDebug.DebugLevel.Debug);

                return true;
            }
            catch (Exception e)
            {
                // Any exception from the mask steps, including those thrown by element code, is
                // logged with its message, and false is returned instead of propagating it.
                string errLog = "Error in SolverRuntime>ModelManager>ComputeMaskK: " + e.Message;
                EventLoggerAndDebug.Logger.Log(e, errLog, EventLoggerAndDebug.DebugLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// Calcola e assembla la matrice delle masse
        /// </summary>
        internal static void ComputeM(Program prog, Collections Collections,
            bool UImsg = true)
        {
            // The mask is built before assembly because AssembleM writes into the storage that
            // ComputeMassMaskMatrix maps. The mask step returns immediately once LS.M's mask is
            // initialized.
            ComputeMassMaskMatrix(prog, Collections, UImsg);
            AssembleM(prog, Collections, UImsg);
        }


        /// <summary>
        /// Esegue l'assemblaggio della matrice delle masse.
        /// </summary>
        /// <param name="prog">Interfaccia di sintesi del programma di calcolo.</param>
        /// <param name="Collections">Elenco delle raccolte di oggetti di tipo modello.</param>
        /// <param name="UImsg">Indica se scrivere il messaggio nell'interfaccia utente.</param>
        private static void AssembleM(Program prog, Collections Collections, bool UImsg = true)
        {
            // M is cleared on every call, so calling ComputeM repeatedly rebuilds the values
            // instead of accumulating them.
            prog.LS.M.SetZero();
            // The same lumped/consistent choice is passed to every element's AssembleM and
            // ComputeMaskM, so values and pattern agree.
            bool diagonale = IsDiagonalMassMatrix();

            int total;
            double index = 0;
            total = Collections.Quads.Count;
            if (total > 0)
            {
                if (UImsg) prog.LogAnalysisEvent_RaiseEvent("AssembleM: Quad [" + total.ToString() + "]");
                // Mass comes from Quads, Vertices, Solids, Frames and Truss. Solids, frames and
                // trusses are assembled by Operations classes that also receive the Collections.
                foreach (Quad q in Collections.Quads.Collection.Values)
                {
                    q.AssembleM(prog.LS.M, diagonale);

                    if (UImsg) prog.ProgressAnalysisEvent_RaiseEvent(++index / total);
                }
            }

            index = 0;
            total = Collections.Vertices.Count;
            if (total > 0)
            {
                if (UImsg) prog.LogAnalysisEvent_RaiseEvent("AssembleM: Vertex [" + total.ToString() + "]");

                foreach (Vertex elem in Collections.Vertices.Collection.Values)
                {
                    elem.AssembleM(prog.LS.M, diagonale);

                    if (UImsg) prog.ProgressAnalysisEvent_RaiseEvent(++index / total);
                }
            }

            index = 0;
            total = Collections.Solids.Count;
            if (total > 0)
            {
                if (UImsg) prog.LogAnalysisEvent_RaiseEvent("AssembleM: Solid [" + total.ToString() + "]");
                foreach (Solid s in Collections.Solids.Collection.Values)
                {
                    ModelManagement.ComputationalElementsOperations.SolidOperations.AssembleM(prog.LS.M, Collections, s, diagonale);
                    
                    if (UImsg) prog.ProgressAnalysisEvent_RaiseEvent(++index / total);
                }
            }

            index = 0;
            total = Collections.Frames.Count;
            if (total > 0)
            {
                if (UImsg) prog.LogAnalysisEvent_RaiseEvent("AssembleM: Frames [" + total.ToString() + "]");
                foreach (Frame elem in Collections.Frames.Collection.Values)
                {
                    ModelManagement.ComputationalElementsOperations.FrameOperations.AssembleM(prog.LS.M, Collections, elem, diagonale);
                    
                    if (UImsg) prog.ProgressAnalysisEvent_RaiseEvent(++index / total);
                }
            }

            index = 0;
            total = Collections.Truss.Count;
            if (total > 0)
            {
                if (UImsg) prog.LogAnalysisEvent_RaiseEvent("AssembleM: Truss [" + total.ToString() + "]");
                foreach (Truss elem in Collections.Truss.Collection.Values)
                {
                    ModelManagement.ComputationalElementsOperations.TrussOperations.AssembleM(prog.LS.M, Collections, elem, diagonale);
                    
                    if (UImsg) prog.ProgressAnalysisEvent_RaiseEvent(++index / total);
                }
            }
        }

        /// <summary>
        /// Indica se la matrice dovrà essere diagonale.
        /// </summary>
        /// <returns>Vero se è semdiagonale.</returns>
        private static bool IsDiagonalMassMatrix()
        {
            // Only the Lumped setting yields true; any other MassMatrixType is treated as
            // non-diagonal.
            return DefaultValues.MassMatrixType == MassMatrixTypeEnum.Lumped;
        }

        /// <summary>
        /// Computa la maschera della matrice delle masse.
        /// </summary>
        /// <param name="prog">Interfaccia di sintesi del programma di calcolo.</param>
        /// <param name="Collections">Elenco delle raccolte di oggetti di tipo modello.</param>
        /// <param name="UImsg">Indica se scrivere il messaggio nell'interfaccia utente.</param>
        private static void ComputeMassMaskMatrix(Program prog, Collections Collections, bool UImsg = true)
        {
            // The Initialized flag set at the end makes later calls skip the whole rebuild, so the
            // mask is built once for each LS.M instance.
            if (prog.LS.M.Mask.Initialized)
            {
                return;
            }

            // Mask order is Quads, Vertices, Solids, Truss, Frames; this differs from AssembleM,
            // but only positions are recorded here.
            bool diagonale = IsDiagonalMassMatrix();

            double index = 0;
            double total;

            total = Collections.Quads.Count;
            if (total > 0)
            {
                if (UImsg) prog.LogAnalysisEvent_RaiseEvent("ComputeM: Quad elements [" + total.ToString() + "]");
                foreach (Quad elem in Collections.Quads.Collection.Values)
                {
                    elem.ComputeMaskM(prog.LS.M.Mask, diagonale);
                    if (UImsg) prog.ProgressAnalysisEvent_RaiseEvent((int)(++index / total));
                }
            }

            index = 0;
            total = Collections.Vertices.Count;
            if (total > 0)
            {
                if (UImsg) prog.LogAnalysisEvent_RaiseEvent("ComputeM: Vertex elements [" + total.ToString() + "]");

                foreach (Vertex elem in Collections.Vertices.Collection.Values)
                {
                    elem.ComputeMaskM(prog.LS.M.Mask, diagonale);
                    if (UImsg) prog.ProgressAnalysisEvent_RaiseEvent(++index / total);
                }
            }

            index = 0;
            total = Collections.Solids.Count;
            if (total > 0)
            {
                if (UImsg) prog.LogAnalysisEvent_RaiseEvent("ComputeM: Solid elements [" + total.ToString() + "]");

                foreach (Solid elem in Collections.Solids.Collection.Values)
                {
                    ModelManagement.ComputationalElementsOperations.SolidOperations.ComputeMaskM(prog.LS.M.Mask, Collections, elem, diagonale);
                    if (UImsg) prog.ProgressAnalysisEvent_RaiseEvent(++index / total);
                }
            }

            index = 0;
            total = Collections.Truss.Count;
            if (total > 0)
            {
                if (UImsg) prog.LogAnalysisEvent_RaiseEvent("ComputeM: Truss elements [" + total.ToString() + "]");
                foreach (Truss elem in Collections.Truss.Collection.Values)
                {
                    ModelManagement.ComputationalElementsOperations.TrussOperations.ComputeMaskM(prog.LS.M.Mask, Collections, elem, diagonale);
                    if (UImsg) prog.ProgressAnalysisEvent_RaiseEvent(++index / total);
                }
            }

            index = 0;
            total = Collections.Frames.Count;
            if (total > 0)
            {
                if (UImsg) prog.LogAnalysisEvent_RaiseEvent("ComputeM: Frame elements [" + total.ToString() + "]");
                foreach (Frame elem in Collections.Frames.Collection.Values)
                {
                    ModelManagement.ComputationalElementsOperations.FrameOperations.ComputeMaskM(prog.LS.M.Mask, Collections, elem, diagonale);
                    if (UImsg) prog.ProgressAnalysisEvent_RaiseEvent(++index / total);
                }
            }

            // The flag is set and the matrix mapped only after all mask loops have finished, so
            // the mapped storage includes every element's positions.
            prog.LS.M.Mask.Initialized = true;
            prog.LS.M.MapSparseMatrix();
        }
        #endregion METODI

        /// <summary>
        /// Indica se gli elementi di calcolo della 
        /// Model-Collection hanno calcolato l'afferenza.
        /// </summary>
        /// <param name="Collections">Collection di oggetti.</param>
        /// <returns>Vero se tutte le matrici di afferenza sono presenti.</returns>
        internal static bool HasAfference(Collections Collections)
        {
            // The result starts true and each present collection can only clear it. A model with
            // no elements at all therefore returns true. Every check runs even after a false.
            bool ret = true;
            if (Collections.Quads.Count > 0)
            {
                // For most collections only the first element is examined, and it stands for the
                // whole collection.
                var firstElement = Collections.Quads.Collection.First().Value as ComputationalElement;
                ret &= firstElement.Aff != null && firstElement.Aff.Count > 0 &&
                            firstElement.Aff.First() != null;
            }

            if (Collections.Vertices.Count > 0)
            {
                var firstElement = Collections.Vertices.Collection.First().Value as ComputationalElement;
                ret &= firstElement.Aff != null && firstElement.Aff.Count > 0 &&
                            firstElement.Aff.First() != null;
            }

            // Interfaces are the one collection checked element by element.
            if (Collections.Interfaces.Count > 0)
            {
                foreach (var eachInterface in Collections.Interfaces.Collection.Values)
                {
                    ret &= eachInterface.Aff != null &&
                        eachInterface.Aff.Count > 0 &&
                        eachInterface.Aff.First() != null;
                }
            }

            // Frames, Truss and Slabs also require the first afference matrix to hold at least one
            // gdl (N > 0), not merely to exist.
            if (Collections.Frames.Count > 0)
            {
                var firstElement = Collections.Frames.Collection.First().Value as ComputationalElement;
                ret &= firstElement.Aff != null && firstElement.Aff.Count > 0 &&
                            firstElement.Aff.First() != null && firstElement.Aff.First().N > 0;
            }

            if (Collections.Truss.Count > 0)
            {
                var firstElement = Collections.Truss.Collection.First().Value as ComputationalElement;
                ret &= firstElement.Aff != null && firstElement.Aff.Count > 0 &&
                            firstElement.Aff.First() != null && firstElement.Aff.First().N > 0;
            }

            if (Collections.Slabs.Count > 0)
            {
                var firstElement = Collections.Slabs.Collection.First().Value as ComputationalElement;
                ret &= firstElement.Aff != null && firstElement.Aff.Count > 0 &&
                            firstElement.Aff.First() != null && firstElement.Aff.First().N > 0;
            }

            if (Collections.Fibers.Count > 0)
            {
                var firstElement = Collections.Fibers.Collection.First().Value as ComputationalElement;
                ret &= firstElement.Aff != null && firstElement.Aff.Count > 0 &&
                            firstElement.Aff.First() != null;
            }

            return ret;
        }

        /// <summary>
        /// Indica se gli elementi di calcolo della 
        /// Model-Collection hanno calcolato tutti gli status.
        /// </summary>
        /// <param name="Collections">Collection di oggetti.</param>
        /// <returns>Vero se tutti gli status sono presenti.</returns>
        internal static bool HasStatus(Collections Collections)
        {
            // Checks one representative element per collection, and empty collections leave the
            // result true.
            bool ret = true;
            if (Collections.Quads.Count > 0)
            {
                ret &= Collections.Quads.Collection.First().Value.GetAs<Quad>().Status != null;
            }

            if (Collections.Vertices.Count > 0)
            {
                ret &= Collections.Vertices.Collection.First().Value.GetAs<Vertex>().Status != null;
            }

            if (Collections.Interfaces.Count > 0)
            {
                // Interfaces also need Status.K to be set; the other collections only need a state
                // object.
                ret &= Collections.Interfaces.Collection.First().Value.GetAs<Interface>().Status != null &&
                    Collections.Interfaces.Collection.First().Value.GetAs<Interface>().Status.K != null;
            }

            if (Collections.Frames.Count > 0)
            {
                // Frames also need Pn, which InitStatusObjects allocates together with the
                // FrameState.
                ret &= Collections.Frames.Collection.First().Value.GetAs<Frame>().Status != null &&
                        Collections.Frames.Collection.First().Value.GetAs<Frame>().Pn != null;
            }

            if (Collections.Truss.Count > 0)
            {
                ret &= Collections.Truss.Collection.First().Value.GetAs<Truss>().Status != null;
            }

            if (Collections.Slabs.Count > 0)
            {
                ret &= Collections.Slabs.Collection.First().Value.GetAs<Slab>().Status != null;
            }

            if (Collections.Fibers.Count > 0)
            {
                ret &= Collections.Fibers.Collection.First().Value.GetAs<Fiber>().Status != null;
            }

            return ret;
        }

        /// <summary>
        /// Metodo di computo dell'afferenza del modello
        /// cioè di quantificazione dei gradi di libertà
        /// e il loro collegamento agli elementi di calcolo.
        /// </summary>
        /// <param name="p">Interfaccia di sintesi del programma di calcolo.</param>
        internal static void ComputeAff(Program p, ref Collections Collections)
        {
            // p.Gdl restarts at 0. Each ComputeAff receives the current count as an offset and
            // returns how many gdls it added. Example: the first element adds 6, so p.Gdl becomes
            // 6 and the next element numbers from there. Changing the order of these loops
            // renumbers every gdl.
            p.Gdl = 0;
            foreach (Quad elem in Collections.Quads.Collection.Values)
            {
                p.Gdl = p.Gdl + elem.ComputeAff(p.Gdl);
            }

            foreach (Fiber elem in Collections.Fibers.Collection.Values)
            {
                p.Gdl = p.Gdl + elem.ComputeAff(p.Gdl);
            }

            foreach (Vertex elem in Collections.Vertices.Collection.Values)
            {
                p.Gdl = p.Gdl + elem.ComputeAff(p.Gdl);
            }

            foreach (Solid elem in Collections.Solids.Collection.Values)
            {
                p.Gdl = p.Gdl + ModelManagement.ComputationalElementsOperations.SolidOperations.ComputeAff(elem, p.Gdl);
            }

            // The ComputeAffSlaved passes run only after every Quad, Fiber, Vertex and Solid has
            // been through ComputeAff, and they continue the same running count.
            foreach (Quad elem in Collections.Quads.Collection.Values)
            {
                p.Gdl = p.Gdl + elem.ComputeAffSlaved(p.Gdl);
            }

            foreach (Fiber elem in Collections.Fibers.Collection.Values)
            {
                p.Gdl = p.Gdl + elem.ComputeAffSlaved(p.Gdl);
            }

            foreach (Vertex elem in Collections.Vertices.Collection.Values)
            {
                p.Gdl = p.Gdl + elem.ComputeAffSlaved(p.Gdl);
            }

            foreach (Solid elem in Collections.Solids.Collection.Values)
            {
                p.Gdl = p.Gdl + ModelManagement.ComputationalElementsOperations.SolidOperations.ComputeAffSlaved(Collections, elem, p.Gdl);
            }

            // Restraints, Interfaces, InterfacesMF, NodeC, Truss, Frames and Slabs are numbered
            // after all slaved passes.
            foreach (Restraint elem in Collections.Restraints.Collection.Values)
            {
                p.Gdl = p.Gdl + elem.ComputeAff(p.Gdl);
            }

            foreach (Interface elem in Collections.Interfaces.Collection.Values)
            {
                p.Gdl = p.Gdl + elem.ComputeAff(p.Gdl);
            }

            foreach (InterfaceMF elem in Collections.InterfacesMF.Collection.Values)
            {
                p.Gdl = p.Gdl + ModelManagement.ComputationalElementsOperations.InterfaceMFOperations.ComputeAff(Collections, elem, p.Gdl);
            }

            foreach (NodeC elem in Collections.NodeC.Collection.Values)
            {
                p.Gdl = p.Gdl + ModelManagement.ComputationalElementsOperations.NodeCOperations.ComputeAff(Collections, elem, p.Gdl);
            }

            foreach (Truss elem in Collections.Truss.Collection.Values)
            {
                p.Gdl = p.Gdl + elem.ComputeAff(p.Gdl);
            }

            foreach (Frame elem in Collections.Frames.Collection.Values)
            {
                p.Gdl = p.Gdl + ModelManagement.ComputationalElementsOperations.FrameOperations.ComputeAff(elem, p.Gdl);
            }

            foreach (Slab elem in Collections.Slabs.Collection.Values)
            {
                p.Gdl = p.Gdl + elem.ComputeAff(p.Gdl);
            }
        }

        /// <summary>
        /// Calcolo degli spostamenti derivanti dallo pseudo-spostamento 
        /// per vettore di applicazione di carichi generalizzati nelle analisi dinamiche.
        /// </summary>
        /// <param name="p">Interfaccia di sintesi del programma di calcolo.</param>
        /// <param name="Collection">Collezione di oggetti.</param>
        internal static void PseudoVectorDynamic(Program p, Collections Collection)
        {
            var LS = p.LS;

            // Local slot 0 marks Ex, slot 1 marks Ey and slot 2 marks Ez; any higher slot falls
            // through the switch. Only the first three afference slots of an element therefore set
            // direction flags.
            void SetPseudoVector(int local, int global)
            {
                switch (local)
                {
                    case 0:
                        LS.Ex[global] = true;
                        break;
                    case 1:
                        LS.Ey[global] = true;
                        break;
                    case 2:
                        LS.Ez[global] = true;
                        break;
                }
            }

            // The three flag arrays are reallocated at length p.Gdl on each call, so flags from an
            // earlier model never survive.
            LS.Ex = new bool[p.Gdl];
            LS.Ey = new bool[p.Gdl];
            LS.Ez = new bool[p.Gdl];

            foreach (Quad elem in Collection.Quads.Collection.Values)
            {
                // Quads loop over 7 slots, vertices and solids over 6, fibers and restraints over
                // 3, but only slots 0–2 change anything. Example: a quad with gdl 12 in Aff[1]
                // sets Ey[11].
                for (int j = 0; j < 7; j++)
                {
                    for (int k = 0; k < elem.Aff[j].N; k++)
                    {
                        int globalDof;
                        globalDof = elem.Aff[j].Read_Gdl(k) - 1;

                        SetPseudoVector(j, globalDof);
                    }
                }
            }

            foreach (Vertex elem in Collection.Vertices.Collection.Values)
            {
                for (int j = 0; j < 6; j++)
                {
                    for (int k = 0; k < elem.Aff[j].N; k++)
                    {
                        int globalDof;
                        globalDof = elem.Aff[j].Read_Gdl(k) - 1;

                        SetPseudoVector(j, globalDof);
                    }
                }
            }

            foreach (Solid elem in Collection.Solids.Collection.Values)
            {
                for (int j = 0; j < 6; j++)
                {
                    for (int k = 0; k < elem.Aff[j].N; k++)
                    {
                        int globalDof;
                        globalDof = elem.Aff[j].Read_Gdl(k) - 1;

                        SetPseudoVector(j, globalDof);
                    }
                }
            }

            foreach (Fiber elem in Collection.Fibers.Collection.Values)
            {
                for (int j = 0; j < 3; j++)
                {
                    for (int k = 0; k < elem.Aff[j].N; k++)
                    {
                        int globalDof;
                        globalDof = elem.Aff[j].Read_Gdl(k) - 1;

                        SetPseudoVector(j, globalDof);
                    }
                }
            }

            foreach (Restraint elem in Collection.Restraints.Collection.Values)
            {
                for (int j = 0; j < 3; j++)
                {
                    for (int k = 0; k < elem.Aff[j].N; k++)
                    {
                        int globalDof;
                        globalDof = elem.Aff[j].Read_Gdl(k) - 1;
                        SetPseudoVector(j, globalDof);
                    }
                }
            }

            foreach (var elem in Collection.NodeC.Collection.Values)
            {
                for (int j = 0; j < 3; j++)
                {
                    // For NodeC only independent nodes whose slot holds exactly one gdl are
                    // marked, and only that single gdl (k = 0) is read.
                    if (elem.IsIndipendent && elem.Aff[j].N == 1)
                    {
                        int k = 0;
                        int globalDof;
                        globalDof = elem.Aff[j].Read_Gdl(k) - 1;

                        SetPseudoVector(j, globalDof);
                    }
                }
            }
        }

        /// <summary>
        /// Esegue il calcolo delle maschere di rigidezza e di massa 
        /// tramite la classe MaskMatrix
        /// </summary>
        /// <param name="p">Interfaccia di sintesi del programma di calcolo.</param>
        /// <param name="Collections">Elenco delle raccolte di oggetti di tipo modello.</param>
        /// <param name="dynamic">Indica se sarà eseguita un'analisi dinamica.</param>
        internal static int PrepareMatrices(Program p, Collections Collections, bool dynamic)
        {
            // Return codes: 0 means success, 1 a mask failure, 2 a mapping failure, 4 a failed
            // symbolic factorization. Codes 1 and 2 are logged; code 4 is not.
            bool ok;
            var LS = p.LS;

            // K and M are replaced by new matrices sized to p.Gdl, so ComputeAff must have settled
            // the gdl count first. The new M's mask is rebuilt by the next ComputeM.
            LS.K = new SparseMatrix();
            LS.K.Mask.SetDimension(p.Gdl);

            LS.M = new SparseMatrix();
            LS.M.Mask.SetDimension(p.Gdl);

            // For dynamic runs ComputeMaskK also assembles M and merges its pattern into K's mask.
            ok = ComputeMaskK(p, Collections, dynamic);
            if (ok == false)
            {
                EventLoggerAndDebug.Logger.Log("Error 1 in SolverRuntime>ModelManager>PrepareMatrices>ComputeMaskK", EventLoggerAndDebug.DebugLevel.Error);
                return 1;
            }

            p.LogAnalysisEvent_RaiseEvent("MapSparseMatrix");
            ok = LS.K.MapSparseMatrix();
            if (ok == false)
            {
                EventLoggerAndDebug.Logger.Log("Error 2 in SolverRuntime>ModelManager>PrepareMatrices>MapSparseMatrix", EventLoggerAndDebug.DebugLevel.Error);
                return 2;
            }
            
            // Pq and Pq_prev are allocated here at length p.Gdl; AssemblePdeltaLoad and
            // formUnbalance read Pq, so they need this step first.
            LS.InitVectors();
            Pq = new Vector(p.Gdl);
            Pq_prev = new Vector(p.Gdl);

            if (ok == false)
            {
                EventLoggerAndDebug.Logger.Log("Error 3 in SolverRuntime>ModelManager>PrepareMatrices>InitVectors", EventLoggerAndDebug.DebugLevel.Error);
                return 3;
            }

            p.LogAnalysisEvent_RaiseEvent("PrepareMatrix");

            // Symbolic factorization depends only on the sparsity pattern, so it runs once here.
            // AssembleKtang and PrepareK then repeat only the numeric factorization.
            ok = LS.SymbolicFactorization();
            if (ok == false)
            {
                return 4;
            }

            return 0;
        }

        /// <summary>
        /// Prepara gli oggetti del modello prima di qualsiasi analisi,
        /// inizializza gli oggetti di stato 
        /// e calcola la matrice di afferenza
        /// </summary>
        /// <param name="p">Interfaccia di sintesi del programma di calcolo.</param>
        /// <param name="model">Modello a elementi finiti.</param>
        /// <param name="dynamic">Analisi dinamica.</param>
        public static void PrepareModel(Program p, Model model, bool dynamic)
        {
            // Full preparation runs when the model is not locked or its afference is missing.
            // Otherwise the branch below only restores missing states and resets interfaces.
            if (!model.IsLocked || !HasAfference(model.Collections))
            {
                LogAnalysisEvent_RaiseEvent("Extract info from materials..");
                ModelManagement.ComputationalElementsOperations.ConstitutiveLawOperations.ExtractInfoFromMaterials(model.Collections);

                LogAnalysisEvent_RaiseEvent("Preliminary operations..");
                PreliminaryOperations();

                // Interfaces are generated when the model is unlocked or its states are missing;
                // otherwise the existing ones are only reset.
                if (!model.IsLocked || !HasStatus(model.Collections))
                {
                    LogAnalysisEvent_RaiseEvent("Generate interfaces..");

                    // Handlers are attached only around GenerateInterfaces and removed right
                    // after. Interface messages reach this class's events only during generation,
                    // and repeated calls do not stack duplicate subscriptions.
                    ModelManagement.ComputationalElementsOperations.InterfaceOperations.LogEvent += LogAnalysisEvent_RaiseEvent;
                    ModelManagement.ComputationalElementsOperations.InterfaceOperations.ProgressEvent += ProgressAnalysisEvent_RaiseEvent;
                    ModelManagement.ComputationalElementsOperations.InterfaceOperations.GenerateInterfaces(model);
                    ModelManagement.ComputationalElementsOperations.InterfaceOperations.LogEvent -= LogAnalysisEvent_RaiseEvent;
                    ModelManagement.ComputationalElementsOperations.InterfaceOperations.ProgressEvent -= ProgressAnalysisEvent_RaiseEvent;
                }
                else
                {
                    ModelManagement.ComputationalElementsOperations.InterfaceOperations.ReSetInterfaces(model.Collections);
                }

                LogAnalysisEvent_RaiseEvent("Compute afference..");
                ComputeAff(p, ref model.Collections);

                model.IsLocked = true;
            }
            else
            {
                // On a locked model that already has afference, InitStatusObjects runs only when
                // the representative elements lack states.
                if (!HasStatus(model.Collections))
                {
                    LogAnalysisEvent_RaiseEvent("Init Object Status..");
                    InitStatusObjects(p, model.Collections);
                }

                LogAnalysisEvent_RaiseEvent("Reset interfaces..");
                // A true result from ReSetInterfaces triggers a complete renumbering through
                // ComputeAff.
                if (ModelManagement.ComputationalElementsOperations.InterfaceOperations.ReSetInterfaces(model.Collections))
                {
                    LogAnalysisEvent_RaiseEvent("Compute afference..");
                    ComputeAff(p, ref model.Collections);
                }
            }

            // AffElements is rebuilt on every call, after any renumbering, so the parallel path of
            // GetResistingForce sees lists that match the current numbering.
            SetAffElements(model.Collections, model.GDL);

            LogAnalysisEvent_RaiseEvent("Degree of freedom = " + model.GDL.ToString());
            // U and V are replaced with new vectors of length model.GDL.
            p.U = new Vector(model.GDL);
            p.V = new Vector(model.GDL);

            LogAnalysisEvent_RaiseEvent("Prepare matrices..");
            PrepareMatrices(p, model.Collections, dynamic);

            // salvo l'info inizializzazione del modello
            model.IsLocked = true;
        }

        /// <summary>
        /// Prepara gli oggetti del modello prima di qualsiasi analisi,
        /// inizializza gli oggetti di stato 
        /// e calcola la matrice di afferenza (in presenza di MainPartition)
        /// </summary>
        /// <param name="p">Interfaccia di sintesi del programma di calcolo.</param>
        /// <param name="model">Modello a elementi finiti.</param>
        /// <param name="dynamic">Analisi dinamica.</param>
        public static void PrepareModel_Nuovo(Program p, Model model, bool dynamic, ModelLibrary.MainPartition main)
        {
            // Differs from PrepareModel: the first branch does not number gdls, and the locked
            // branch re-extracts material data and always resets interfaces.
            if (!model.IsLocked || !HasAfference(model.Collections))
            {
                LogAnalysisEvent_RaiseEvent("Extract info from materials..");
                ModelManagement.ComputationalElementsOperations.ConstitutiveLawOperations.ExtractInfoFromMaterials(model.Collections);

                LogAnalysisEvent_RaiseEvent("Preliminary operations..");
                PreliminaryOperations();

                if (!model.IsLocked || !HasStatus(model.Collections))
                {
                    LogAnalysisEvent_RaiseEvent("Generate interfaces..");

                    ModelManagement.ComputationalElementsOperations.InterfaceOperations.LogEvent += LogAnalysisEvent_RaiseEvent;
                    ModelManagement.ComputationalElementsOperations.InterfaceOperations.ProgressEvent += ProgressAnalysisEvent_RaiseEvent;
                    ModelManagement.ComputationalElementsOperations.InterfaceOperations.GenerateInterfaces(model);
                    ModelManagement.ComputationalElementsOperations.InterfaceOperations.LogEvent -= LogAnalysisEvent_RaiseEvent;
                    ModelManagement.ComputationalElementsOperations.InterfaceOperations.ProgressEvent -= ProgressAnalysisEvent_RaiseEvent;
                }
                else
                {
                    ModelManagement.ComputationalElementsOperations.InterfaceOperations.ReSetInterfaces(model.Collections);
                }
            }
            else
            {
                if (!HasStatus(model.Collections))
                {
                    LogAnalysisEvent_RaiseEvent("Init Object Status..");
                    InitStatusObjects(p, model.Collections);
                }

                LogAnalysisEvent_RaiseEvent("Extract info from materials..");
                ModelManagement.ComputationalElementsOperations.ConstitutiveLawOperations.ExtractInfoFromMaterials(model.Collections);

                LogAnalysisEvent_RaiseEvent("Reset interfaces..");
                ModelManagement.ComputationalElementsOperations.InterfaceOperations.ReSetInterfaces(model.Collections);
            }

            // Without a MainPartition, afference is computed only if missing, then AffElements, U,
            // V and the matrices are prepared as in PrepareModel.
            if(main == null)
            {
                if (!HasAfference(model.Collections))
                {
                    LogAnalysisEvent_RaiseEvent("Compute afference..");
                    ComputeAff(p, ref model.Collections);
                }
                SetAffElements(model.Collections, model.GDL);

                LogAnalysisEvent_RaiseEvent("Degree of freedom = " + model.GDL.ToString());
                p.U = new Vector(model.GDL);
                p.V = new Vector(model.GDL);

                LogAnalysisEvent_RaiseEvent("Prepare matrices..");
                PrepareMatrices(p, model.Collections, dynamic);
            }
            else
            {
                // With a MainPartition, matrix preparation is delegated and AffElements, U and V
                // are not touched here.
                main.PrepareModel(dynamic);
            }

            model.IsLocked = true;
        }

        /// <summary>
        /// Preparazione modello per l'analisi
        /// </summary>
        /// <param name="p">Parametri di analisi</param>
        /// <param name="Collections">Collezione oggetti</param>
        internal static void PrepareModelForAnalysis(Program p, ref Collections Collections,
            Analysis An, int Combination, ModelLibrary.MainPartition mainPartition)
        {
            // Without a partition this sequence runs: restore states, prepare K, reset the load
            // vectors, then generate loads. With one, everything is delegated to mainPartition.
            if (mainPartition == null)
            {
                bool isRestarted;
                // States are restored before PrepareK, so the stiffness is computed from the
                // restored element states.
                SetStatus(p.LS, p.U, p.V, ref Collections, An, Combination, out isRestarted);

                // alfa is 1 only for StaticNonLinear analyses and 0 for every other type.
                // IndexFactK keeps the result of the check solve, and at 1430 a nonzero value
                // skips load generation.
                p.IndexFactK = PrepareK(p, Collections, An.AnalysisTypeEnum == TypeAnalysisEnum.StaticNonLinear ? 1 : 0);

                Ptarget = null;
                // Ptarget and Fext are recreated at length p.Gdl, so loads from a previous
                // analysis never leak into this one.
                Ptarget = new Vector(p.Gdl);

                Fext = null;
                Fext = new Vector(p.Gdl);

                // After a restart Fext is set to minus the resisting-force vector. formUnbalance,
                // which adds Fext to the resisting forces, then yields a zero right-hand side
                // until the state changes.
                if (isRestarted)
                {
                    SetFextEqualToFint(Collections, p.LS);
                }

                // When the check solve in PrepareK fails, no loads are generated, and Ptarget and
                // Fext stay as newly created above.
                if (p.IndexFactK == 0)
                {
                    LogAnalysisEvent_RaiseEvent("Generate loads for this analysis");
                    // In the multimodal distribution, M and the Ex/Ey/Ez direction flags are built
                    // before the generator reads them. A true return means a warning text is
                    // logged, and pl replaces Ptarget only when it is not null.
                    if (An.TypeLoadDistribution == TypeOfLoadDistribution.uniformAccelerationMultiModalDistrib)
                    {
                        ComputeM(p, Collections, false);
                        PseudoVectorDynamic(p, Collections);
                        if (ModelManagement.Load.ModelLoadOperations.GenerateLoadsForPushOverMultiModalAnalysis(Collections, An, Combination, p.LS.M, p.LS.Ex, p.LS.Ey, p.LS.Ez, out Vector pl, out string info))
                        {
                            LogAnalysisEvent_RaiseEvent("Warning: " + info);
                        }

                        if (pl != null)
                        {
                            Ptarget = pl;
                        }
                    }
                    else
                    {
                        // For other distributions the generator sets element loads, then
                        // AssembleLoad sums every element's P into Ptarget.
                        ModelManagement.Load.ModelLoadOperations.GenerateLoadsForPushOverAnalysis(Collections, An, Combination, false);

                        LogAnalysisEvent_RaiseEvent("Setting load vector for this analysis");
                        AssembleLoad(p, Collections);
                    }

                    // Condizione di carico dovuto alla 
                    // gravità per effetto Pdelta.
                    SetGravityLoads(p, Collections, An, Combination);

                    // Fo is inherited from the initial analysis only when both its key and its
                    // combination exist there.
                    if (An.AnalysisTypeEnum == TypeAnalysisEnum.StaticNonLinear)
                    {
                        if (Collections.Analyses.ContainsKey(An.InitialAnalysisKey))
                        {
                            Analysis initialAnalysis = Collections.Analyses[An.InitialAnalysisKey];

                            if (initialAnalysis.States.ContainsKey(An.InitialCombinationAnalysisKey))
                            {
                                An.States[Combination].Fo = initialAnalysis.States[An.InitialCombinationAnalysisKey].Fo;
                            }
                        }

                        // A zero Fo becomes 1. Example: no initial analysis and Fo = 0 gives Fo =
                        // 1.
                        if (An.States[Combination].Fo == 0)
                        {
                            An.States[Combination].Fo = 1;
                        }

                        // Damping frequencies need a completed modal analysis in state 1. If it is
                        // not completed, a warning is logged and the method returns.
                        if (An.DampingMode)
                        {
                            string messageError;
                            if (Collections.Analyses[An.Damping_ModalAnalysisKey].States[1].State != AnalysisStateEnum.ExecutedCompleted)
                            {
                                messageError = "Unable to set damping frequencies from the analysis named " + Collections.Analyses[An.Damping_ModalAnalysisKey].Name + " because it is not executed and completed";
                                LogAnalysisEvent_RaiseEvent("Warning: " + messageError);
                                return;
                            }

                            Analysis modalAnalysis = Collections.Analyses[An.Damping_ModalAnalysisKey];
                            // The step stored for the modal analysis bounds the mode numbers
                            // accepted. Example: with Maxstep 5, mode 2 is read but mode 6
                            // produces a warning and leaves the frequency unchanged.
                            int Maxstep = modalAnalysis.States[1].Step;

                            if (An.DampingCriterion == DampingCriterionEnum.FirstFrequency)
                            {
                                if (An.Damping_ModalAnalysis_Mode1 <= Maxstep)
                                {
                                    DBModelManager.dbOutputManager.GetModalValues(modalAnalysis.Key, An.Damping_ModalAnalysis_Mode1, out ModalValues theModalValues);
                                    An.FirstFrequency = Convert.ToSingle(theModalValues.Fn);
                                }
                                else
                                {
                                    messageError = "Unable to set damping frequencies from the analysis named " + Collections.Analyses[An.Damping_ModalAnalysisKey].Name + " because it has not results about the modes "
                                        + An.Damping_ModalAnalysis_Mode1.ToString() + "^";

                                    LogAnalysisEvent_RaiseEvent("Warning: " + messageError);
                                }
                            }
                            else if (An.DampingCriterion == DampingCriterionEnum.UserDefined)
                            {
                                // UserDefined needs both modes within range; if either is out,
                                // neither frequency is changed.
                                if (An.Damping_ModalAnalysis_Mode1 <= Maxstep && An.Damping_ModalAnalysis_Mode2 <= Maxstep)
                                {
                                    DBModelManager.dbOutputManager.GetModalValues(modalAnalysis.Key, An.Damping_ModalAnalysis_Mode1, out ModalValues theModalValues);
                                    DBModelManager.dbOutputManager.GetModalValues(modalAnalysis.Key, An.Damping_ModalAnalysis_Mode2, out ModalValues theModalValues2);

                                    An.FirstFrequency = Convert.ToSingle(theModalValues.Fn);
                                    An.SecondFrequency = Convert.ToSingle(theModalValues2.Fn);
                                }
                                else
                                {
                                    messageError = "Unable to set damping frequencies from the analysis named " + Collections.Analyses[An.Damping_ModalAnalysisKey].Name + " because it has not results about the modes "
                                        + An.Damping_ModalAnalysis_Mode1.ToString() + "^ and " + An.Damping_ModalAnalysis_Mode2.ToString() + "^";

                                    LogAnalysisEvent_RaiseEvent("Warning: " + messageError);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                mainPartition.PrepareModelForAnalysis(An, Combination);
            }
        }

        /// <summary>
        /// Prepara la matrice di rigidezza prima di procedere con l'analisi.
        /// </summary>
        /// <param name="p">Parametri di calcolo.</param>
        /// <param name="Collections">Collezioni di oggetti da analizzare.</param>
        /// <param name="alfa">Moltiplicatore di rigidezza.</param>
        /// <returns>Esito della soluzione del sistema.</returns>
        internal static int PrepareK(Program p, Collections Collections, double alfa)
        {
            // Order matters. Element K is computed and Ko copied from it, then K is assembled from
            // zero. A unit load on the first gdl is placed in b, and K is factorized and solved as
            // a check.
            ComputeK(p, Collections, true, alfa);

            ComputeKo(p, Collections);

            AssembleK(p, true, true);

            // The load vector is cleared, and Sumb then adds 1 to entry 0, so the check solve has
            // a simple nonzero right-hand side.
            p.LS.SetZeroLoad();
            p.LS.Sumb(0, 1);

            p.LogAnalysisEvent_RaiseEvent("Numeric factorization stiffness matrix");
            p.LS.numericFactorization();
            
            p.LogAnalysisEvent_RaiseEvent("Check stiffness matrix");
            // A nonzero result is returned as is, and each message stored by the linear system is
            // logged first.
            int ret = p.LS.Solve();

            if (ret != 0)
            {
                foreach (string sm in p.LS.messages)
                {
                    p.LogAnalysisEvent_RaiseEvent(sm);
                }
            }

            return ret;
        }

        /// <summary>
        /// Assembla il load.
        /// </summary>
        /// <param name="p">Istanza del programma di interfaccia.</param>
        /// <param name="Collections">Collezioni di oggetti.</param>
        internal static void AssembleLoad(Program p, Collections Collections)
        {
            // Ptarget is cleared, then each element adds P[j] times each weight of afference slot
            // j. Example: quad P[0] = 10 with Aff[0] gdls {4, 9} and weights {0.5, 0.5} adds 5 to
            // Ptarget[3] and 5 to Ptarget[8].
            int i, j;
            double index = 0;

            Ptarget.Zero();
            i = Collections.Quads.Count;
            foreach (Quad elem in Collections.Quads.Collection.Values)
            {
                // Slot counts per type: quads 7; fibers, vertices, solids and NodeC 6; frames 12.
                // Truss, slab, interface and restraint loads are not summed here.
                for (j = 0; j < 7; j++)
                {
                    for (int k = 0; k < elem.Aff[j].N; k++)
                    {
                        Ptarget.Add(elem.Aff[j].Read_Gdl(k) - 1, elem.P[j] * elem.Aff[j].Read_Alfa(k));
                    }
                }
                ProgressAnalysisEvent_RaiseEvent(++index / i);
            }

            i = Collections.Fibers.Count;
            index = 0;
            foreach (Fiber elem in Collections.Fibers.Collection.Values)
            {
                for (j = 0; j < 6; j++)
                {
                    for (int k = 0; k < elem.Aff[j].N; k++)
                    {
                        Ptarget.Add(elem.Aff[j].Read_Gdl(k) - 1, elem.P[j] * elem.Aff[j].Read_Alfa(k));
                    }
                }
                ProgressAnalysisEvent_RaiseEvent(++index / i);
            }

            i = Collections.Vertices.Count;
            index = 0;
            foreach (Vertex elem in Collections.Vertices.Collection.Values)
            {
                for (j = 0; j < 6; j++)
                {
                    for (int k = 0; k < elem.Aff[j].N; k++)
                    {
                        Ptarget.Add(elem.Aff[j].Read_Gdl(k) - 1, elem.P[j] * elem.Aff[j].Read_Alfa(k));
                    }
                }
                ProgressAnalysisEvent_RaiseEvent(++index / i);
            }

            i = Collections.Solids.Count;
            index = 0;
            foreach (Solid elem in Collections.Solids.Collection.Values)
            {
                for (j = 0; j < 6; j++)
                {
                    for (int k = 0; k < elem.Aff[j].N; k++)
                    {
                        Ptarget.Add(elem.Aff[j].Read_Gdl(k) - 1, elem.P[j] * elem.Aff[j].Read_Alfa(k));
                    }
                }
                ProgressAnalysisEvent_RaiseEvent(++index / i);
            }

            i = Collections.NodeC.Count;
            index = 0;
            foreach (NodeC elem in Collections.NodeC.Collection.Values)
            {
                for (j = 0; j < 6; j++)
                {
                    for (int k = 0; k < elem.Aff[j].N; k++)
                    {
                        Ptarget.Add(elem.Aff[j].Read_Gdl(k) - 1, elem.P[j] * elem.Aff[j].Read_Alfa(k));
                    }
                }
                ProgressAnalysisEvent_RaiseEvent(++index / i);
            }

            i = Collections.Frames.Count;
            index = 0;
            foreach (Frame elem in Collections.Frames.Collection.Values)
            {
                // Frames using the Jalbelia Timoshenko theories add no loads here.
                if (elem.BeamTheory != TypeBeamEnum.TimoshenkoJalbeliaDebug
                    && elem.BeamTheory != TypeBeamEnum.TimoshenkoJalbeliaV2)
                {
                    for (j = 0; j < 12; j++)
                    {
                        for (int k = 0; k < elem.Aff[j].N; k++)
                        {
                            Ptarget.Add(elem.Aff[j].Read_Gdl(k) - 1, elem.P[j] * elem.Aff[j].Read_Alfa(k));
                        }
                    }
                }
                ProgressAnalysisEvent_RaiseEvent(++index / i);
            }

            // Only Ptarget holds the assembled load; the system's own load vector is left cleared.
            // GetDofForMaxDisplacement later copies Ptarget into it.
            p.LS.SetZeroLoad();
        }

        /// <summary>
        /// Assembla il load derivante dallo pseudocarico da effetto Pdelta.
        /// </summary>
        /// <param name="p">Istanza di SolverRuntime</param>
        /// <param name="Collections">Collezione di modelli.</param>
        internal static void AssemblePdeltaLoad(Program p, Collections Collections)
        {
            // Only quad slots 3–5 contribute the element's Pq to the P-delta vector. Pq must
            // already exist, having been allocated by PrepareMatrices.
            Pq.Zero();
            foreach (Quad elem in Collections.Quads.Collection.Values)
            {
                for (int j = 3; j < 6; j++)
                {
                    for (int k = 0; k < elem.Aff[j].N; k++)
                    {
                        // Example: quad Pq[4] = 2 with weight 0.5 on gdl 7 adds 1 to Pq[6].
                        Pq[elem.Aff[j].Read_Gdl(k) - 1] = Pq[elem.Aff[j].Read_Gdl(k) - 1] + elem.Pq[j] * elem.Aff[j].Read_Alfa(k);
                    }
                }
            }
        }

        /// <summary>
        /// Prepara la determinazione del vettore dei carichi dovuti alla gravità.
        /// </summary>
        /// <param name="p">Istanza di SolverRuntime.</param>
        /// <param name="Collections">Collezione di modelli.</param>
        /// <param name="an">Analisi in elaborazione.</param>
        /// <param name="combination">Combinazione in elaborazione.</param>
        internal static void SetGravityLoads(Program p, Collections Collections, Analysis an, int combination)
        {
            // With PdeltaEffect None the element gravity loads are left untouched.
            if (an.PdeltaEffect == PdeltaEffectEnum.None)
            {
                return;
            }

            // Inizializzo il coeff. combin. dovuto alla gravità.
            CombinationCoefficientData CCGravity = ModelManagement.Load.ModelLoadOperations.GetCombCoeffGravity(Collections, an, combination, false);

            // One gravity coefficient for this combination is passed to every computational
            // element of the singleton.
            foreach (ComputationalElement elem in Model.GetIstance().GetComputationalElements(ComputationalElementsFlags.All))
            {
                elem.SetGravityLoads(CCGravity);
            }
        }

        /// <summary>
        /// Si assicura che le grandezze di status vengano assegnate agli oggetti.
        /// </summary>
        /// <param name="LS">Sistema di equazioni lineari.</param>
        /// <param name="U">Vettore degli spostamenti.</param>
        /// <param name="V">Vettore delle velocità.</param>
        /// <param name="Collections">Collezioni di oggetti.</param>
        /// <param name="an">Analisi di analisi.</param>
        /// <param name="Combination">Numero di combinazione dell'analisi.</param>
        internal static void SetStatus(LinearSystem LS, Vector U, Vector V,
            ref Collections Collections, Analysis an, int Combination, out bool IsRestarted)
        {
            // A negative InitialAnalysisKey starts from the initial conditions. Any other key
            // restores element states from the stored results of that analysis.
            IsRestarted = false;
            if (an.InitialAnalysisKey < 0)
            {
                CommonOperations.SetInitial(Collections, LS, U, V);
            }
            else
            {
                Analysis initialAnalysis = Collections.Analyses[an.InitialAnalysisKey];

                // The same combination is used if the initial analysis has it, otherwise its first
                // state. Example: combination 3 requested, states {1, 2} stored, state 1 is used.
                int indexOfInitialState = initialAnalysis.States.ContainsKey(Combination) ? Combination :
                    initialAnalysis.States.First().Key;

                // SetPvert itself loads the Vert analysis state into the elements. Running it
                // before the restore below leaves the elements on the initial analysis's state.
                if (an.setInitialAccelerations == true)
                {
                    SetPvert(LS);
                }

                if (initialAnalysis.States[indexOfInitialState].State == AnalysisStateEnum.ExecutedCompleted ||
                    initialAnalysis.States[indexOfInitialState].State == AnalysisStateEnum.ExecutedCompleted)
                {
                    DBModelManager.dbOutputManager.InitDynamicVectors(ref U, ref V);
                    DBModelManager.dbOutputManager.GetObjectStatus(an.InitialAnalysisKey, indexOfInitialState,
                        initialAnalysis.States[indexOfInitialState].Step,
                        ResponseTypeEnum.Absolute, false, true, false);
                    // IsRestarted becomes true only when stored results were loaded;
                    // PrepareModelForAnalysis then sets Fext equal to the internal forces.
                    IsRestarted = true;
                }
                else
                {
                    // An incomplete initial analysis is only logged: IsRestarted stays false and
                    // the elements keep their current state.
                    EventLoggerAndDebug.Logger.Log("Warning in ModelManager Analysis ("
                        + initialAnalysis.Name + " "
                        + Combination.ToString()
                        + ") is not completed: unable to load response of computational elements", EventLoggerAndDebug.DebugLevel.Error);
                }
            }
        }

        /// <summary>
        /// Imposta il vettore Pvert come vettore di posizione per ogni gdl 
        /// </summary>
        /// <param name="LS">Sistema di equazioni lineari.</param>
        public static void SetPvert(LinearSystem LS)
        {
            // Pvert is cleared first, so any early return leaves it null.
            Pvert = null;

            var model = Model.GetIstance();
            // The Vert analysis is found by the exact name "Vert", and only its first state is
            // checked and loaded.
            var vertAnalysis = model.Collections.Analyses.Values.FirstOrDefault(a => a.Name == "Vert");
            if (vertAnalysis == null || vertAnalysis.States.Values.First().State != AnalysisStateEnum.ExecutedCompleted)
            {
                EventLoggerAndDebug.Logger.Log("ModelManager.SetPvert(): non è stata eseguita l'analisi Vert", EventLoggerAndDebug.DebugLevel.Error);
                return;
            }

            AnalysisState vertAnalysisState = vertAnalysis.States.Values.First();
            DBModelManager.dbOutputManager.GetObjectStatus(vertAnalysisState.AnalysisKey, vertAnalysisState.Combination, vertAnalysisState.Step,
                ResponseTypeEnum.Absolute, false, true, false);

            // This overwrites the system's load vector with the resisting forces of the Vert
            // state.
            GetResistingForce(Model.GetIstance().Collections, LS);

            // Pvert takes the negated entries. Example: b[i] = -2.5 gives Pvert[i] = 2.5.
            Pvert = new Vector(LS.N);
            for (int i = 0; i < LS.N; i++)
            {
                Pvert[i] = -LS.b[i];
            }
        }

        /// <summary>
        /// Cerca l'elemento di calcolo con il massimo spostamento.
        /// </summary>
        /// <param name="p">Parametri di calcolo.</param>
        /// <param name="Collections">Collezioni di oggetti da analizzare.</param>
        internal static void FindMaxU(Program p, Collections Collections)
        {
            // MaxU restarts at 0 while ElemMaxUKey and ElemMaxUType are not reset, so if no
            // element returns a positive value they keep their previous values.
            p.MaxU = 0;
            double maxu_temp = 0;

            foreach (ComputationalElement element in Model.GetIstance().GetComputationalElements(ComputationalElementsFlags.All | ComputationalElementsFlags.Fiber))
            {
                maxu_temp = element.MaxU();

                // The comparison is strict, so on a tie the element found first keeps the maximum.
                if (maxu_temp > p.MaxU)
                {
                    p.MaxU = maxu_temp;
                    p.ElemMaxUKey = element.Key;
                    p.ElemMaxUType = element.TypeElem;
                }
            }
        }

        /// <summary>
        /// Computa il taglio alla base.
        /// </summary>
        /// <param name="Collections">Collezioni di oggetti.</param>
        /// <returns>Le reazioni alla base.</returns>
        internal static double[] ComputeVb(Collections Collections)
        {
            // The result is the global force sum [X, Y, Z] over restrained interfaces and fixed
            // NodeC nodes. Moments are not summed.
            double[] ret = new double[3] { 0, 0, 0 };

            // INTERFACE
            Parallel.ForEach(Collections.Interfaces.Collection.Values,
                new ParallelOptions { MaxDegreeOfParallelism = DefaultValues.SolverParallelismDegree },
                (_obj, loopState) =>
            {
                Interface item;
                Vector3 f = new Vector3();
                Vector3 m = new Vector3();
                // Each element is locked during its own work, and every addition to ret is
                // serialized by lock(ret), because all workers add into the same array.
                lock (_obj)
                {
                    item = _obj.GetAs<Interface>();
                    if (item.InterfacciaVincolata())
                    {
                        item.CalcolaRisultanti(out f, out m);
                        f = item.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(f);

                        //sommò le forze e per ora tralascio i momenti...
                        lock (ret)
                        {
                            ret[0] += f.X;
                            ret[1] += f.Y;
                            ret[2] += f.Z;
                        }
                    }
                }
            });

            // NODESC
            Parallel.ForEach(Collections.NodeC.Collection.Values,
                new ParallelOptions { MaxDegreeOfParallelism = DefaultValues.SolverParallelismDegree },
                (_obj, loopState) =>
                {
                    NodeC nodeC;
                    Vector3 ff = new Vector3();
                    Node node;
                    bool[] fixedDofs;
                    bool hasFixedDof;
                    Restraint restraint = null;
                    lock (_obj)
                    {
                        nodeC = _obj.GetAs<NodeC>();
                        // A NodeC contributes only when at least one of its three translational
                        // dofs has a fixed restraint. Its slave frames, trusses and slabs then add
                        // their end forces at this node.
                        node = Collections.Nodes.Get(nodeC.NodeKey).GetAs<Node>();
                        fixedDofs = new bool[3];
                        hasFixedDof = false;
                        for (int i = 0; i < fixedDofs.Length; ++i)
                        {
                            if (ModelManagement.ComputationalElementsOperations.NodeCOperations.CheckFixedRestraintCondition(node, i, Collections, out restraint))
                            {
                                fixedDofs[i] = true;
                                hasFixedDof = true;
                            }
                        }
                        if (hasFixedDof)
                        {
                            foreach (KeyElementTypePair slave in nodeC.SlaveElements)
                            {
                                if (slave.Value == ElementTypeEnum.Frame)
                                {
                                    var frame = Collections.Frames.Get(slave.Key).GetAs<Frame>();
                                    // Position 0 in the frame's NodeCKeys selects the start-node
                                    // entries F[8], F[0] and F[4]; any other position selects
                                    // F[9], F[2] and F[6]. The forces enter with opposite sign.
                                    int index = Array.IndexOf(frame.NodeCKeys, nodeC.Key);
                                    // For any beam theory other than Euler_Bernoulli_Beam, the
                                    // matching Fq terms are added back onto the negated F terms.
                                    bool rigidBeam = !(frame.BeamTheory == TypeBeamEnum.Euler_Bernoulli_Beam);
                                    if (index == 0)
                                    {
                                        ff.X = -(float)frame.Status.F[8];
                                        ff.Y = -(float)frame.Status.F[0];
                                        ff.Z = -(float)frame.Status.F[4];
                                        if (rigidBeam)
                                        {
                                            ff.X += (float)frame.Status.Fq[8];
                                            ff.Y += (float)frame.Status.Fq[0];
                                            ff.Z += (float)frame.Status.Fq[4];
                                        }
                                    }
                                    else
                                    {
                                        ff.X = -(float)frame.Status.F[9];
                                        ff.Y = -(float)frame.Status.F[2];
                                        ff.Z = -(float)frame.Status.F[6];
                                        if (rigidBeam)
                                        {
                                            ff.X += (float)frame.Status.Fq[9];
                                            ff.Y += (float)frame.Status.Fq[2];
                                            ff.Z += (float)frame.Status.Fq[6];
                                        }
                                    }

                                    // Forces are rotated from the element's local system to the
                                    // global one before summing.
                                    ff = frame.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(ff);

                                    lock (ret)
                                    {
                                        // Only components on fixed dofs are summed. Example: a
                                        // node fixed in X only adds ff.X.
                                        if (fixedDofs[0])
                                            ret[0] += ff.X;
                                        if (fixedDofs[1])
                                            ret[1] += ff.Y;
                                        if (fixedDofs[2])
                                            ret[2] += ff.Z;
                                    }
                                }
                                else if (slave.Value == ElementTypeEnum.Truss)
                                {
                                    var truss = Collections.Truss.Get(slave.Key).GetAs<Truss>();
                                    int index = Array.IndexOf(truss.NodeCKeys, nodeC.Key);
                                    // A truss contributes only its axial spring force along local
                                    // X: positive at its first node, negated at the other.
                                    if (index == 0)
                                    {
                                        ff.X = (float)truss.Spring.F;
                                        ff.Y = 0;
                                        ff.Z = 0;
                                    }
                                    else
                                    {
                                        ff.X = -(float)truss.Spring.F;
                                        ff.Y = 0;
                                        ff.Z = 0;
                                    }

                                    ff = truss.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(ff);
                                    lock (ret)
                                    {
                                        if (fixedDofs[0] == true)
                                            ret[0] += ff.X;
                                        if (fixedDofs[1] == true)
                                            ret[1] += ff.Y;
                                        if (fixedDofs[2] == true)
                                            ret[2] += ff.Z;
                                    }
                                }
                                else if (slave.Value == ElementTypeEnum.Slab)
                                {
                                    var slabVis = Collections.Slabs.Get(slave.Key).GetAs<Slab>();
                                    int index = Array.IndexOf(slabVis.NodeCKeys, nodeC.Key);
                                    var F = slabVis.Status.F();

                                    // Slab forces are read in pairs per node position. Example:
                                    // index 1 reads F[4] and F[5]. Local Z is left at zero.
                                    ff.X = (float)F[2 + 2 * index];
                                    ff.Y = (float)F[3 + 2 * index];
                                    ff.Z = 0;

                                    ff = slabVis.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(ff);

                                    lock (ret)
                                    {
                                        if (fixedDofs[0] == true)
                                            ret[0] += ff.X;
                                        if (fixedDofs[1] == true)
                                            ret[1] += ff.Y;
                                        if (fixedDofs[2] == true)
                                            ret[2] += ff.Z;
                                    }
                                }
                            }
                        }
                    }
                });

            return ret;
        }

        /// <summary>
        /// Esegue comoutazione forze squilibrate.
        /// </summary>
        /// <param name="Collections">Insieme delle collezioni di modello.</param>
        /// <param name="LS">Sistema di eqauzioni lineari.</param>
        /// <param name="an">Analisi in elaborazione.</param>
        internal static void formUnbalance(Collections Collections, LinearSystem LS, Analysis an)
        {
            // Resisting forces are gathered into the system's load vector first, and the external
            // loads are then added per gdl.
            GetResistingForce(Collections, LS);

            // Pq is added on top of Fext only for nonlinear dynamic analyses with a P-delta
            // effect.
            if (an.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear
                && an.PdeltaEffect != PdeltaEffectEnum.None)
            {
                // Each parallel iteration adds to its own entry i.
                if (DefaultValues.RunAsParallel(LS.N))
                {
                    Parallel.For(0, LS.N, i =>
                    {
                        LS.Sumb(i, Fext[i] + Pq[i]);
                    });
                }
                else
                {
                    for (int i = 0; i < LS.N; i++)
                    {
                        LS.Sumb(i, Fext[i] + Pq[i]);
                    }
                }
            }
            else
            {
                if (DefaultValues.RunAsParallel(LS.N))
                {
                    Parallel.For(0, LS.N, i =>
                    {
                        LS.Sumb(i, Fext[i]);
                    });
                }
                else
                {
                    for (int i = 0; i < LS.N; i++)
                    {
                        LS.Sumb(i, Fext[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Esegue l'assegnazione delle forze esterne pari alle forze interne.
        /// </summary>
        /// <param name="Collections">Collezioni di modello.</param>
        /// <param name="LS">Sistema di equazioni lineari.</param>
        internal static void SetFextEqualToFint(Collections Collections, LinearSystem LS)
        {
            // After the resisting forces are gathered, Fext[i] = -b[i], so Fext plus the resisting
            // force is zero at every gdl. Example: b[2] = 4 gives Fext[2] = -4.
            GetResistingForce(Collections, LS);

            if (DefaultValues.RunAsParallel(LS.N))
            {
                Parallel.For(0, LS.N, i =>
                {
                    Fext[i] = -LS.GetB(i);
                });
            }
            else
            {
                for (int i = 0; i < LS.N; i++)
                {
                    Fext[i] = -LS.GetB(i);
                }
            }
        }

        /// <summary>
        /// Computa la forza elastica opposta alla domanda di carico.
        /// </summary>
        /// <param name="Collections">Collezioni di modello.</param>
        /// <param name="LS">Sisteme di equazioni lineari.</param>
        /// <remarks>Utilizzata per la soluzione di analisi NonLineari
        /// di tipo Statico e Dinamico. </remarks>
        internal static void GetResistingForce(Collections Collections, LinearSystem LS)
        {
            // The load vector is cleared first, so the result holds only the current resisting
            // forces.
            LS.SetZeroLoad();

            if (DefaultValues.RunAsParallel(LS.N))
            {
                // In parallel mode, each element first computes its resisting force on its own.
                Parallel.ForEach(Model.GetIstance().GetComputationalElements(ComputationalElementsFlags.DynamicOrStatic), e =>
                {
                    e.SetResistingForce();
                });

                // The gathering step is split by gdl rather than by element: each iteration passes
                // its own gdl to every element listed in AffElements for it. This needs
                // SetAffElements to have run.
                Parallel.For(0, LS.N, gdl =>
                {
                    foreach (var item in AffElements[gdl])
                    {
                        item.GetResistingForce(LS, gdl);
                    }
                });
            }
            else
            {
                // The serial path calls each element once with null instead of a gdl index.
                foreach (var item in Model.GetIstance().GetComputationalElements(ComputationalElementsFlags.DynamicOrStatic))
                {
                    item.GetResistingForce(LS, null);
                }
            }
        }

        /// <summary>
        /// Computa il vettore del GDL per il massimo spostamento.
        /// (Prima era chiamato cercamax).
        /// </summary>
        /// <param name="p">Interfaccia di sintesi del programma di calcolo.</param>
        /// <param name="collections">Collezioni di oggetti interni al modello.</param>
        /// <returns></returns>
        public static int GetDofForMaxDisplacement(Program p, Collections collections, Analysis an)
        {
            // Returns -1 unless MasterPoint is GlobalControl and the solve succeeds. Otherwise it
            // returns the gdl with the largest displacement under Ptarget.
            int indexMaxDisp = -1;
            if (an.MasterPoint == (int)AnalysisPointEnum.GlobalControl)
            {
                Vector3 an_direction = an.GetDirection();

                // The target load is solved against the factorized K, so PrepareK or AssembleKtang
                // must have factorized it.
                p.LS.SetB(Ptarget);
                p.IndexFactK = p.LS.Solve();

                if (p.IndexFactK != 0)
                {
                    p.LogAnalysisEvent_RaiseEvent("ModelManager.GetDofForMaxDisplacement(): Stiffness Matrix is singular!");
                    return indexMaxDisp;
                }

                double sqrtX = 0;
                // Squares compare magnitudes regardless of sign. Example: x = [0.1, -0.3, 0.2]
                // gives 0.01, 0.09, 0.04, so index 1 is chosen.
                for (int i = 0; i < p.LS.N; i++)
                {
                    double _sqrt = p.LS.GetX(i) * p.LS.GetX(i);
                    if (_sqrt > sqrtX)
                    {
                        // Each time a new maximum is found, the elements on that gdl receive the
                        // signed displacement and the analysis direction.
                        foreach (var element in AffElements[i])
                        {
                            element.CheckDofForMaxDisplacement(p.LS.GetX(i), i, an_direction);
                        }

                        sqrtX = _sqrt;
                        indexMaxDisp = i;

                    }

                }

                GetDofForMaxDisplacementOLD(p, collections, an);
            }

            return indexMaxDisp;
        }
        /// <summary>
        /// Computa il vettore del GDL per il massimo spostamento.
        /// (Prima era chiamato cercamax).
        /// </summary>
        /// <param name="p">Interfaccia di sintesi del programma di calcolo.</param>
        /// <param name="collections">Collezioni di oggetti interni al modello.</param>
        /// <returns></returns>
        public static int GetDofForMaxDisplacementOLD(Program p, Collections collections, Analysis an)
        {
            // Same solve and magnitude scan, but candidates are filtered by treating the gdls as
            // blocks of seven per quad.
            int indexMaxDisp = -1;
            if (an.MasterPoint == (int)AnalysisPointEnum.GlobalControl)
            {
                Vector3 an_direction = an.GetDirection();

                p.LS.SetB(Ptarget);
                p.IndexFactK = p.LS.Solve();

                if (p.IndexFactK != 0)
                {
                    p.LogAnalysisEvent_RaiseEvent("ModelManager.GetDofForMaxDisplacement(): Stiffness Matrix is singular!");
                    return indexMaxDisp;
                }

                double sqrtX = 0;
                for (int i = 0; i < p.LS.N; i++)
                {
                    double _sqrt = p.LS.GetX(i) * p.LS.GetX(i);
                    if (_sqrt > sqrtX)
                    {
                        // QuadKey and j locate gdl i within a seven-gdl block. Candidates whose
                        // QuadKey is not below the quad count are accepted without filtering.
                        int QuadKey = Operations.Arrotonda(Convert.ToDouble(i + 1) / 7);
                        if (QuadKey < collections.Quads.Count)
                        {
                            // Positions j above 3 are never chosen. Positions 1–3 are skipped when
                            // the displacement does not share the sign of the X, Y or Z direction
                            // component.
                            int j = (i + 1) - (QuadKey - 1) * 7;
                            if (j == 1 && an_direction.X * p.LS.GetX(i) <= 0)
                            {
                                continue;
                            }
                            else if (j == 2 && an_direction.Y * p.LS.GetX(i) <= 0)
                            {
                                continue;
                            }
                            else if (j == 3 && an_direction.Z * p.LS.GetX(i) <= 0)
                            {
                                continue;
                            }
                            else if (j > 3)
                            {
                                continue;
                            }
                        }

                        sqrtX = _sqrt;
                        indexMaxDisp = i;

                    }
                }
            }

            return indexMaxDisp;
        }


        /// <summary>
        /// Esegue l'update delle grandezze nel dominio.
        /// </summary>
        /// <param name="Collections">Insieme degli oggetti da considerare a modello.</param>
        /// <param name="LS">Sistema di equazioni lineari.</param>
        internal static void updateDomain(Collections Collections, LinearSystem LS, IntegratorState state)
        {
            // az runs action in parallel inside one collection, and the collections themselves run
            // one after another.
            void az<T>(Dictionary<int, T> elements, Action<ComputationalElement> action) where T : ComputationalElement
            {
                if (elements.Count == 0) return;
                Parallel.ForEach(elements.Values, e => action(e));
            }

            // Both branches use the same order: Frames, Truss, Slabs, NodeC, InterfacesMF,
            // Interfaces, Quads, Fibers, Vertices, Solids, then Restraints.
            if (DefaultValues.SolverParallel)
            {
                az(Collections.Frames.Collection, e => e.UpdateDomain(LS, state));
                az(Collections.Truss.Collection, e => e.UpdateDomain(LS, state));
                az(Collections.Slabs.Collection, e => e.UpdateDomain(LS, state));
                az(Collections.NodeC.Collection, e => e.UpdateDomain(LS, state));
                az(Collections.InterfacesMF.Collection, e => e.UpdateDomain(LS, state));
                az(Collections.Interfaces.Collection, e => e.UpdateDomain(LS, state));

                az(Collections.Quads.Collection, e => e.UpdateDomain(LS, state));
                az(Collections.Fibers.Collection, e => e.UpdateDomain(LS, state));
                az(Collections.Vertices.Collection, e => e.UpdateDomain(LS, state));
                az(Collections.Solids.Collection, e => e.UpdateDomain(LS, state));

                // Restraints use updateDomain(LS) without the integrator state.
                az(Collections.Restraints.Collection, e => ((Restraint)e).updateDomain(LS));
            }
            else
            {
                foreach (Frame elem in Collections.Frames.Collection.Values)
                {
                    elem.UpdateDomain(LS, state);
                }

                foreach (Truss elem in Collections.Truss.Collection.Values)
                {
                    elem.UpdateDomain(LS, state);
                }
                foreach (var elem in Collections.Slabs.Collection.Values)
                {
                    elem.UpdateDomain(LS, state);
                }

                foreach (NodeC elem in Collections.NodeC.Collection.Values)
                {
                    elem.UpdateDomain(LS, state);
                }

                foreach (InterfaceMF elem in Collections.InterfacesMF.Collection.Values)
                {
                    elem.UpdateDomain(LS, state);
                }

                foreach (Interface elem in Collections.Interfaces.Collection.Values)
                {
                    elem.UpdateDomain(LS, state);
                }

                foreach (Quad elem in Collections.Quads.Collection.Values)
                {
                    elem.UpdateDomain(LS, state);
                }

                foreach (Fiber elem in Collections.Fibers.Collection.Values)
                {
                    elem.UpdateDomain(LS, state);
                }

                foreach (Vertex elem in Collections.Vertices.Collection.Values)
                {
                    elem.UpdateDomain(LS, state);
                }

                foreach (Solid elem in Collections.Solids.Collection.Values)
                {
                    elem.UpdateDomain(LS, state);
                }

                foreach (Restraint elem in Collections.Restraints.Collection.Values)
                {
                    elem.updateDomain(LS);
                }
            }
        }

        /// <summary>
        /// Computa l'energia di formazione delle cerniere plastiche.
        /// </summary>
        /// <param name="collections">Collezioni di modello.</param>
        /// <param name="Eel">Energia elastica.</param>
        /// <param name="Ed">Energia dissipata.</param>
        internal static void ComputeEnergy(Collections collections, ref double Eel, ref double Ed)
        {
            {
                // Quad and interface energies are added onto the values passed in, so callers must
                // reset Eel and Ed beforehand. The third output is discarded.
                double Eel_Trave = 0, Ed_Trave = 0, Ee_Trave = 0;
                foreach (Quad elem in collections.Quads.Collection.Values)
                {
                    elem.ComputeEnergy(out Eel_Trave, out Ed_Trave, out Ee_Trave);
                    Eel = Eel + Eel_Trave;
                    Ed = Ed + Ed_Trave;
                }
            }

            {
                double Eel_Trave = 0, Ed_Trave = 0, Ee_Trave = 0;
                foreach (Interface elem in collections.Interfaces.Collection.Values)
                {
                    elem.ComputeEnergy(out Eel_Trave, out Ed_Trave, out Ee_Trave);
                    Eel = Eel + Eel_Trave;
                    Ed = Ed + Ed_Trave;
                }
            }
        }

        /// <summary>
        /// Rileva le reazioni
        /// </summary>
        internal static ReactionSum GetReactionSum(Program p, Analysis an, Collections _collections, Integrator.IncrementalIntegrator theIntegrator,
            double Eel, double Ed)
        {
            // R is the base force sum from ComputeVb, the integrator supplies its three energies,
            // and Eel and Ed are passed through.
            return new ReactionSum()
            {
                R = ComputeVb(_collections),//computa il taglio alla base
                Et = theIntegrator.GetEt(p, an),
                Evd = theIntegrator.GetEvd(p),
                Ei = theIntegrator.GetEi(p),
                Eel = Eel,
                Ed = Ed,
            };
        }

        /// <summary>
        /// Restituisce lista dei nodi da una lista di chiavi
        /// </summary>
        /// <param name="Collections">Collezione di oggetti</param>
        /// <param name="NodeKeys">Array chiavi dei nodi</param>
        /// <param name="NodeList">Lista ordinata dei nodi da restituire</param>
        private static void GetNodeList(Collections Collections, int[] NodeKeys, out SortedList<int, Node> NodeList)
        {
            // Nodes are stored under their position in NodeKeys, starting at 0. A key missing from
            // the collection stores null, because TryGetValue overwrites the new Node with the
            // default value.
            NodeList = new SortedList<int, Node>();

            int x = 0;

            NodeList.Clear();
            foreach (int _key in NodeKeys)
            {
                Node NodeItem = new Node();
                Collections.Nodes.Collection.TryGetValue(_key, out NodeItem);
                NodeList.Add(x, NodeItem);
                x++;
            }
        }

        /// <summary>
        /// Calcolo valori modali.
        /// </summary>
        /// <param name="LS">Sistema di equaioni lineari.</param>
        /// <param name="p">Parametri di analisi.</param>
        /// <param name="Collection">Collezione di oggetti.</param>
        /// <param name="lambda">Parametro lambda.</param>
        /// <param name="M_ex">Massa eccitata in direzione x.</param>
        /// <param name="M_ey">Massa eccitata in direzione y.</param>
        /// <param name="M_ez">Massa eccitata in direzione z.</param>
        /// <param name="ex">Vettore massa eccitato in direzione x.</param>
        /// <param name="ey">Vettore massa eccitato in direzione y.</param>
        /// <param name="ez">Vettore massa eccitato in direzione z.</param>
        /// <param name="MasseTot">Massimo peso possibile eccitabile.</param>
        /// <returns>ModalValues - Classe di valori modali</returns>
        internal static ModalValues ComputeModalValues(LinearSystem LS, Program p,
            Collections Collection, double lambda,
            ref Vector M_ex, ref Vector M_ey, ref Vector M_ez,
            ref Vector ex, ref Vector ey, ref Vector ez, ref Vector MasseTot)
        {
            ModalValues theModalValues = new ModalValues();

            // Fn = √lambda, Ti = Fn / 2π and T = 2π / Fn. Example: lambda = 100 gives Fn = 10, Ti
            // ≈ 1.592 and T ≈ 0.628.
            double Fn = Math.Sqrt(lambda);
            double Ti = Fn / (2 * Math.PI);
            double T = (2 * Math.PI) / Fn;

            // The pseudovectors are computed only when M_ex is null. Because they are ref
            // parameters, the caller keeps them, and later modes reuse them.
            if (M_ex == null)
            {
                Pseudovectors.ComputePseudovector(p, Collection, LS.N,
                out M_ex, out M_ey, out M_ez,
                out ex, out ey, out ez,
                out MasseTot);
            }

            Vector Umax;
            // Umax is computed for every mode from the direction vectors ex, ey and ez.
            Pseudovectors.ComputeUmax(p, Collection, LS.N, ex, ey, ez, out Umax);

            // Each direction gets its own participation factor and mass from the current solution
            // vector.
            double Gamma_X, M_x; ModalQuantities(LS, p, Collection, out Gamma_X, out M_x, M_ex);

            double Gamma_Y, M_y; ModalQuantities(LS, p, Collection, out Gamma_Y, out M_y, M_ey);

            double Gamma_Z, M_z; ModalQuantities(LS, p, Collection, out Gamma_Z, out M_z, M_ez);

            CommonOperations.ComputeTotalMass(Collection);

            // Effective mass is a percentage of the direction's total. Example: M_x = 40 and
            // MasseTot[0] = 200 give 20.
            double Eff_X = M_x / MasseTot[0] * 100;
            double Eff_Y = M_y / MasseTot[1] * 100;
            double Eff_Z = M_z / MasseTot[2] * 100;


            theModalValues.Set(Fn, Ti, T,
                Gamma_X, Gamma_Y, Gamma_Z,
                M_x, M_y, M_z,
                MasseTot[0], MasseTot[1], MasseTot[2],
                Eff_X, Eff_Y, Eff_Z,
                Umax);
            return theModalValues;
        }

        /// <summary>
        /// Calcola le quantità modali.
        /// </summary>
        /// <param name="LS">Sistema di equazioni lineari.</param>
        /// <param name="p">Parametri di calcolo.</param>
        /// <param name="Collection">Collezioni di oggetti.</param>
        /// <param name="Gamma">Coefficiente da valorare.</param>
        /// <param name="_M">Massima massa presente nel modo.</param>
        /// <param name="M_e">Vettore della massa del modo.</param>
        private static void ModalQuantities(LinearSystem LS, Program p, Collections Collection, out double Gamma, out double _M, Vector M_e)
        {
            Gamma = 0;

            int i = 0;
            // k22 is fixed at 1, so Gamma equals k11, the dot product of the solution vector with
            // M_e.
            double k11 = 0, k22 = 1;
            for (i = 0; i < LS.N; i++)
            {
                k11 = k11 + (LS.GetX(i)) * M_e[i];
            }


            if (k22 != 0)
            {
                Gamma = k11 / k22;
            }
            else
            {
                EventLoggerAndDebug.Logger.Log("Error 100 in ModalQuantities(): Mn is equal to zero!", EventLoggerAndDebug.DebugLevel.Error);
            }

            // Example: k11 = 3 gives Gamma = 3 and _M = 9.
            _M = Gamma * k11;
        }
    }
}
