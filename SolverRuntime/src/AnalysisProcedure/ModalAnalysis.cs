/*
 * Runs a modal (free-vibration eigenvalue) analysis for one Analysis record. It builds the mass
 * matrix, fixes how many modes can be sought, and then finds the eigenpairs in one of two ways.
 * When more than half the dofs are requested it uses one-mode-at-a-time inverse iteration with
 * deflation (EigProb, then InverseIteration, then InitialVect); otherwise it runs subspace
 * iteration on copies of K and M. Each eigenvector is written into the solution vector, so element
 * displacements and modal values (frequency, participation, masses) can be derived, logged and
 * saved as a numbered step of state 1. It then stores a participation factor and mass for every
 * seismic nonlinear static analysis, using the direction vectors held in the class fields.
 */
using System;
using DBManagement;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary;
using ModelLibrary;
using MatrixManager;
using Objects;
using System.Threading;
using Objects.ElementStates;
using Objects.Analyses;
using EventLoggerAndDebug;
using System.Threading.Tasks;
using ModelLibrary.MacroKernel.MacroMath;
using Tipi = UtilityLibrary.Tipi;

namespace SolverRuntime.AnalysisProcedure
{
    /// <summary>
    /// One instance keeps the Program of the current run and the direction and mass vectors filled
    /// while modes are processed; Execute never clears these fields, so a later run on the same
    /// instance starts with the vectors of the earlier one.
    /// </summary>
    class ModalAnalysis
    {
        #region EVENTI

        /// <summary>
        /// eventi per comunicare l'avanzamento dell'analisi
        /// </summary>
        public delegate void LogAnalysisEventHandler(string Val);
        public event LogAnalysisEventHandler LogAnalysisEvent;
        /// <summary>
        /// Raises only when a handler is attached, so with no listener the log text is dropped.
        /// </summary>
        internal void LogAnalysisEvent_RaiseEvent(string Val)
        {
            if (LogAnalysisEvent != null)
            {
                LogAnalysisEvent(Val);
            }
        }

        public delegate void ProgressAnalysisEventHandler(double Val);
        public event ProgressAnalysisEventHandler ProgressAnalysisEvent;
        /// <summary>
        /// Values are percentages: InverseIteration sends 0 at the start of each mode and caps
        /// values at 90 under the residual criterion.
        /// </summary>
        internal void ProgressAnalysisEvent_RaiseEvent(double Val)
        {
            if (ProgressAnalysisEvent != null)
            {
                ProgressAnalysisEvent(Val);
            }
        }

        #endregion

        /// <summary>
        /// Set by Execute before any solver runs, because Matrix_ValueGraphErrorEvent forwards
        /// through it.
        /// </summary>
        Program p;

        /// <summary>
        /// Mass-weighted and plain direction vectors plus total mass; ComputeModalValues receives
        /// them by reference, ComputePseudovector fills them if they are still null, and the
        /// seismic loop dots them with the load shape.
        /// </summary>
        MatrixManager.Vector M_ex;
        MatrixManager.Vector M_ey;
        MatrixManager.Vector M_ez;
        MatrixManager.Vector ex;
        MatrixManager.Vector ey;
        MatrixManager.Vector ez;
        MatrixManager.Vector MasseTot;

        /// <summary>
        /// LS is the system whose stiffness EigProb factorises and InverseIteration solves with,
        /// while p.LS supplies the mass matrix. Mode steps and the solver exit code go to state 1,
        /// and Combination picks the state whose exit description is written at the end.
        /// </summary>
        public void Execute(Program p, LinearSystem LS, Collections _collections, Objects.Analyses.Analysis an, int Combination)
        {
            this.p = p;

            LogAnalysisEvent_RaiseEvent("Compute Mass Matrix");
            // The mass matrix must exist before massed dofs are counted and before either eigen
            // solver reads p.LS.M.
            ModelManager.ComputeM(p, _collections, true);

            // Never ask for more than N - 2 modes, nor for more than the dofs that carry mass (a
            // dof without mass has no finite eigenvalue). For example, N = 10 with 12 requested
            // gives 8; a cantilever of one frame (3 dofs with mass) gives at most 3.
            int nMass = Enumerable.Range(0, LS.N).Count(i => p.LS.M.Read(i, i) != 0);
            int nModi = Math.Min(Math.Min(an.NumberOfEigenModes, LS.N - 2), nMass);
            p.NewModeAnalysisEvent_RaiseEvent(an.Key, 1, 0);
            LogAnalysisEvent_RaiseEvent(string.Format("Number of eigenvalues to evaluate = {0}", nModi));

            LogAnalysisEvent_RaiseEvent("Initialize");
            // Resets displacements so step 0 below records the undeformed structure, with no modal
            // values.
            CommonOperations.SetInitial(_collections, p.LS, p.U, p.V);

            CommonOperations.AddStateModalAnalysis(LS, _collections, an.Key, 1, 0, null);

            Tipi.AnalysisStateExitEnum ExitState = 0;

            p.NewGraphError(an.Name, 0, 1);
            int nModiCalcolati = 0;

            List<string> msg;

            // Integer division picks the solver: with N = 10, asking for 6 modes uses inverse
            // iteration, while 5 or fewer use subspace iteration.
            if (nModi > LS.N / 2)
            {
                // Flat storage: mode k fills EigVect[k*N] through EigVect[k*N+N-1], the layout
                // InverseIteration writes and InitialVect reads.
                double[] EigVect = new double[LS.N * nModi];
                double[] EigVal = new double[nModi];

                try
                {
                    // Returns the number of modes that converged in order; the search stops at the
                    // first failure, so no later mode is tried.
                    nModiCalcolati = EigProb(p, _collections, LS, an, nModi, ref EigVect, ref EigVal, out ExitState);

                    LogAnalysisEvent_RaiseEvent("Compute modal parameters..");
                    an.States[1].Exit = ExitState;
                    if (nModiCalcolati > 0)
                    {
                        for (int i = 0; i < nModiCalcolati; i++)
                        {
                            // Each mode starts from a reset state, so element results belong to
                            // this mode alone and do not add up across modes.
                            CommonOperations.SetInitial(_collections, LS, p.U, p.V);

                            for (int j = 0; j < p.LS.N; j++)
                                p.LS.x[j] = EigVect[j + i * p.LS.N];

                            CommonOperations.UpdateUElem(_collections, LS);
                            // The eigenvalue is the Rayleigh-quotient estimate from
                            // InverseIteration; frequency, period, participation and masses come
                            // from it together with the vector now in LS.x.
                            ModalValues mv = ModelManager.ComputeModalValues(LS, p, _collections, EigVal[i], ref M_ex, ref M_ey, ref M_ez, ref ex, ref ey, ref ez, ref MasseTot);

                            p.NewModeAnalysisEvent_RaiseEvent(an.Key, 1, i);

                            string str = "======================================================";
                            LogAnalysisEvent_RaiseEvent(str);

                            str = string.Format("Mode {0} is found", i + 1);
                            LogAnalysisEvent_RaiseEvent(str);  
                            Logger.Log("Analysis: " + an.Name + ", " + str);  

                            str = "Fn = " + Math.Round(mv.Fn, 4).ToString() + " Hz, Wn = " + Math.Round(mv.Wn, 4).ToString() + " rad/sec, T = " + Math.Round(mv.Tn, 4).ToString() + " sec" ;
                            LogAnalysisEvent_RaiseEvent(str);   
                            Logger.Log("Analysis: " + an.Name + ", " + str);     

                            str = "Modal Partecipation Coefficents : Gx = " + Math.Round(mv.Gammax, 4).ToString() + " Gy = " + Math.Round(mv.Gammay, 4).ToString() + " Gz = " + Math.Round(mv.Gammay, 4).ToString();
                            LogAnalysisEvent_RaiseEvent(str);  
                            Logger.Log("Analysis: " + an.Name + ", " + str);    

                            // Total and modal masses are multiplied by 100000 and labelled kg; the
                            // percentages below are printed as computed.
                            str = "Total Mass express in [kg] : MtotX = " + Math.Round(mv.Mtot * 100000, 4).ToString() + "[kg] , My = " + Math.Round(mv.MtotY * 100000, 4).ToString() + "[kg] , Mz = " + Math.Round(mv.MtotZ * 100000, 4).ToString() + "[kg] ";
                            LogAnalysisEvent_RaiseEvent(str);    
                            Logger.Log("Analysis: " + an.Name + ", " + str);   

                            str = "Modal Mass express in [kg] : Mx = " + Math.Round(mv.Massax * 100000, 4).ToString() + "[kg] , My = " + Math.Round(mv.Massay * 100000, 4).ToString() + "[kg] , Mz = " + Math.Round(mv.Massaz * 100000, 4).ToString() + "[kg] ";
                            LogAnalysisEvent_RaiseEvent(str);  
                            Logger.Log("Analysis: " + an.Name + ", " + str);     

                            str = "Modal Mass express in [%] : Mx = " + Math.Round(mv.Mx_pcent, 4).ToString() + "[%] , My = " + Math.Round(mv.My_pcent, 4).ToString() + "[%] , Mz = " + Math.Round(mv.Mz_pcent, 4).ToString() + "[%] ";
                            LogAnalysisEvent_RaiseEvent(str);   
                            Logger.Log("Analysis: " + an.Name + ", " + str);    

                            // Saved as step i+1 so that step 0 stays the undeformed state.
                            CommonOperations.AddStateModalAnalysis(LS, _collections, an.Key, 1, i + 1, mv);
                        }
                    }
                }
                catch (ThreadAbortException ex)
                {
                    LogAnalysisEvent_RaiseEvent("Exception: " + ex.Message);     
                }

            }
            else
            {
                ModelLibrary.MacroKernel.MacroMath.Matrix[] EigenVal = null;

                try
                {
                    // Copies of the stiffness and mass matrices in the macro-math matrix type the
                    // subspace solver works on.
                    ModelLibrary.MacroKernel.MacroMath.Matrix K = new ModelLibrary.MacroKernel.MacroMath.Matrix(LS.N, LS.N, true);
                    K.Set(p.LS.K);
                    ModelLibrary.MacroKernel.MacroMath.Matrix M = new ModelLibrary.MacroKernel.MacroMath.Matrix(LS.N, LS.N, true);
                    M.Set(p.LS.M);

                    // The subspace solver reports its error curve through this handler, which
                    // passes each point to the program's error graph.
                    K.ValueGraphErrorEvent += new ModelLibrary.MacroKernel.MacroMath.Matrix.ValueGraphErrorEventHandler(Matrix_ValueGraphErrorEvent);
                    LogAnalysisEvent_RaiseEvent("Compute eigenvalues..");
                    // The result pair holds eigenvalues on the diagonal of element 0, with one row
                    // per computed mode, and eigenvectors as the columns of element 1.
                    EigenVal = K.SubSpaceIteration2(M, nModi, nMass, p.LS.K, an.ConvergenceTolerance);
                    nModiCalcolati = EigenVal[0].R;
                    // Convergence is recorded as soon as the solver returns; no tolerance check is
                    // made here.
                    ExitState = Tipi.AnalysisStateExitEnum.Converged;

                    LogAnalysisEvent_RaiseEvent("Compute modal parameters..");
                    an.States[1].Exit = ExitState;
                    if (nModiCalcolati > 0)
                    {
                        ModelLibrary.MacroKernel.MacroMath.Matrix EigVect = EigenVal[1];
                        for (int i = 0; i < nModiCalcolati; i++)
                        {
                            CommonOperations.SetInitial(_collections, LS, p.U, p.V);

                            for (int j = 0; j < p.LS.N; j++)
                                p.LS.x[j] = EigVect[j, i];

                            CommonOperations.UpdateUElem(_collections, LS);

                            ModalValues mv = ModelManager.ComputeModalValues(LS, p, _collections, EigenVal[0][i, i], ref M_ex, ref M_ey, ref M_ez, ref ex, ref ey, ref ez, ref MasseTot);

                            p.NewModeAnalysisEvent_RaiseEvent(an.Key, 1, i);

                            string str = "======================================================";
                            LogAnalysisEvent_RaiseEvent(str);

                            str = string.Format("Mode {0} is found", i + 1);
                            LogAnalysisEvent_RaiseEvent(str);
                            Logger.Log("Analysis: " + an.Name + ", " + str);  

                            str = "Fn = " + Math.Round(mv.Fn, 4).ToString() + " Hz, Wn = " + Math.Round(mv.Wn, 4).ToString() + " rad/sec, T = " + Math.Round(mv.Tn, 4).ToString() + " sec";
                            LogAnalysisEvent_RaiseEvent(str);
                            Logger.Log("Analysis: " + an.Name + ", " + str);

                            str = "Modal Partecipation Coefficents : Gx = " + Math.Round(mv.Gammax, 4).ToString() + " Gy = " + Math.Round(mv.Gammay, 4).ToString() + " Gz = " + Math.Round(mv.Gammay, 4).ToString();
                            LogAnalysisEvent_RaiseEvent(str);     
                            Logger.Log("Analysis: " + an.Name + ", " + str);
                          
                            str = "Total Mass express in [kg] : MtotX = " + Math.Round(mv.Mtot * 100000, 4).ToString() + "[kg] , My = " + Math.Round(mv.MtotY * 100000, 4).ToString() + "[kg] , Mz = " + Math.Round(mv.MtotZ * 100000, 4).ToString() + "[kg] ";
                            LogAnalysisEvent_RaiseEvent(str);      
                            Logger.Log("Analysis: " + an.Name + ", " + str);

                            str = "Modal Mass express in [kg] : Mx = " + Math.Round(mv.Massax * 100000, 4).ToString() + "[kg] , My = " + Math.Round(mv.Massay * 100000, 4).ToString() + "[kg] , Mz = " + Math.Round(mv.Massaz * 100000, 4).ToString() + "[kg] ";
                            LogAnalysisEvent_RaiseEvent(str);    
                            Logger.Log("Analysis: " + an.Name + ", " + str);   

                            str = "Modal Mass express in [%] : Mx = " + Math.Round(mv.Mx_pcent, 4).ToString() + "[%] , My = " + Math.Round(mv.My_pcent, 4).ToString() + "[%] , Mz = " + Math.Round(mv.Mz_pcent, 4).ToString() + "[%] ";
                            LogAnalysisEvent_RaiseEvent(str);    
                            Logger.Log("Analysis: " + an.Name + ", " + str);    

                            CommonOperations.AddStateModalAnalysis(LS, _collections, an.Key, 1, i + 1, mv);
                        }
                    }
                }
                catch (ThreadAbortException e)
                {
                    LogAnalysisEvent_RaiseEvent("Exception: " + e.Message);    
                }

            }


            #region Calcolo vettori di pseudoaccelerazione


            // M_ex is still null only if no call filled it, for example when no mode was computed
            // on this instance; the seismic loop below needs the vectors in every case.
            if (M_ex == null)
            {
                Pseudovectors.ComputePseudovector(p, _collections, LS.N, out M_ex, out M_ey, out M_ez, out ex, out ey, out ez, out MasseTot);
            }

            // Each seismic nonlinear static analysis gets one stored record derived from its
            // inverse-triangular load shape and the mass direction vectors.
            var _seismic = _collections.GetNonLinearStaticAnalyses().Where(o => o.IsSeismic);

            foreach (var sism in _seismic)
            {
                MatrixManager.Vector _phiTriangolareInversa;
                  
                Pseudovectors.ComputePhiTriangolareInversa(sism, p.LS.M, out _phiTriangolareInversa);

                double __Max = _phiTriangolareInversa.Max(true);

                // Dots the shape with each mass-weighted direction vector and weights the results
                // by the analysis direction components; with DirX = 1 and DirY = DirZ = 0, only
                // the shape dotted with M_ex counts.
                double _Massa = (_phiTriangolareInversa ^ M_ex) * sism.DirX + (_phiTriangolareInversa ^ M_ey) * sism.DirY + (_phiTriangolareInversa ^ M_ez) * sism.DirZ;

                
                // Gamma multiplies and the stored mass divides by the shape maximum: Massa = 20
                // and a maximum of 4 give Gamma = 80 and a stored mass of 5.
                double _Gamma = _Massa * __Max;
                double _MassaNew = _Massa / __Max;

                InverseTriangularValues ivr = new InverseTriangularValues()
                {
                    ParentAnalysisKey = sism.Key,
                    Gamma = _Gamma,
                    Massa = _MassaNew,
                };

                ivr.Set(an.Key, 1, 1);  

                DatabaseManager.database.Insert(DBManagement.DatabaseBase.Tables.InverseTriangularValues, ivr);
            }

            #endregion

            // Compares the modes obtained with the modes sought. The returned lines go out through
            // the program's log, framed by warning banners only when the two counts differ.
            msg = an.States[Combination].SetExitDescription(nModiCalcolati, nModi);
            if (msg.Count > 0)
            {
                if (nModiCalcolati != nModi)
                    p.LogAnalysisEvent_RaiseEvent("################# WARNING! ################");

                foreach (string str in msg)
                    p.LogAnalysisEvent_RaiseEvent(str);

                if (nModiCalcolati != nModi)
                    p.LogAnalysisEvent_RaiseEvent("################# WARNING! ################");
            }

            LogAnalysisEvent_RaiseEvent("Saving results to database... ");
            Logger.Log("Analysis: " + an.Name  + ", Status: " + an.States[Combination].State + ", Number of eigenvalues saved: " + an.States[Combination].Step);
            // Blocks until the queued database writes finish, so "done" is logged only after they
            // land.
            DatabaseManager.database.FlushAndWait();
            LogAnalysisEvent_RaiseEvent("Saving results to database... done");
        }

        /// <summary>
        /// Forwards subspace-iteration error points, adding the program's current dof data; it
        /// relies on the p field set by Execute.
        /// </summary>
        private void Matrix_ValueGraphErrorEvent(double ValX, double ValY)
        {
            p.ValueGraphErrorEvent_RaiseEvent(ValX, ValY, p.DOF, p.ErrorDOF);
        }

        /// <summary>
        /// Finds up to nev modes in ascending order, one InverseIteration call per mode, each
        /// deflated against those already found. The return value is the count of converged modes:
        /// with nev = 5 and the third mode failing, it returns 2 and state holds the reason.
        /// </summary>
        private int EigProb(Program prog, Collections Collections, LinearSystem LS, Analysis an,
            int nev, ref double[] EigVect, ref double[] EigValR, out Tipi.AnalysisStateExitEnum state)
        {
            int nModiCalcolati = 0;
            int i;
            state = 0;

            // The stiffness factorisation is done once here and reused by every LS.Solve in
            // InverseIteration; if it fails, no mode is sought and state keeps its default value
            // 0.
            if (LS.numericFactorization() != 0)
            {
                Logger.Log("Error unable to solve modal analysis because factorization of stiffness matrix fails.", DebugLevel.Severe);
                return 0;
            }

            for (i = 0; i < nev; i++)
            {
                state = InverseIteration(prog, Collections, LS, an, ref EigVect, ref EigValR, ref nModiCalcolati);
                if (state != Tipi.AnalysisStateExitEnum.Converged)
                    break;
            }

            return i;
        }
        
        /// <summary>
        /// Inverse iteration for the next mode, numbered nModiCalcolati. It starts from a vector of
        /// ones with earlier modes removed, then repeatedly solves K x = M x_old, re-deflates, and
        /// estimates the eigenvalue, until the chosen error drops below tolerance, the iteration
        /// limit is hit, or the user stops. On success it stores the mode and its eigenvalue in the
        /// next slot and advances the caller's counter.
        /// </summary>
        private Tipi.AnalysisStateExitEnum InverseIteration(Program prog, Collections Collections, LinearSystem LS, Analysis an,
            ref double[] EigVect, ref double[] EigValR, ref int nModiCalcolati)
        {
            // Lumf is the same object as LS, not a copy, so b and x read through either name are
            // the same vectors.
            LinearSystem Lumf = LS;

            int nMode = nModiCalcolati + 1;
            string str = "======================================================";
            LogAnalysisEvent_RaiseEvent(str);

            str = "Compute mode " + nMode.ToString();
            LogAnalysisEvent_RaiseEvent(str);

            ProgressAnalysisEvent_RaiseEvent(0);

            CommonOperations.SetInitial(Collections, prog.LS, prog.U, prog.V);
            prog.NewGraphError(an.Name, 0, 1);

            bool convergenzaDis;


            bool Controlla_Displacement = true;
            bool Controlla_Tensions = false;

            // Any other criterion value keeps the default, the eigenvalue-change check.
            switch (an.ModalConvergenceCriteria)
            {
                case Tipi.ModalConvergenceCriteriaEnum.EigenVector:
                    Controlla_Displacement = true;
                    Controlla_Tensions = false;
                    break;

                case Tipi.ModalConvergenceCriteriaEnum.Tensions:
                    Controlla_Displacement = false;
                    Controlla_Tensions = true;
                    break;

            }


            double Max_Displacement, Errore, Precedente_Errore, Dim_SottoProblema, percent, Errore_Displacement, Precedente_Errore_Displacement, Traccia_Deformata_Forzata, Min_Tencions, Precedente_Errore_Tencions, Soglia_Displacement;
            double Norm;

            // Errors start above tolerance so the first pass cannot count as converged; the
            // previous eigenvalue starts at 0, which makes the first relative change 10000.
            Precedente_Errore = Errore = Errore_Displacement = an.ConvergenceTolerance + 1;
            Precedente_Errore_Tencions = Precedente_Errore_Displacement = 0;

            Dim_SottoProblema = 100000000.0;
            percent = 0;
            Min_Tencions = 0;
            Norm = 0;
            Traccia_Deformata_Forzata = 0;

            Max_Displacement = 1.000001;
            Soglia_Displacement = 100;

            int iter = 0;

            Parallel.For(0, LS.N, iii =>
             {
                 LS.SetX(iii, 1); // Parto con x = {1,....,1}
             });
           

            InitialVect(LS, EigVect, ref nModiCalcolati, new double[nModiCalcolati]); // Ortogonalizza il vettore x con l'accumulo di tutti i modi esistenti
            LS.SetZeroLoad();

            for (int i = 0; i < LS.N; i++)
            {
                Lumf.SumbModal(i, prog.LS.M);
            }
            LS.SetZeroLoad();

            // Builds the right-hand side of the first solve from the deflated start vector.
            Parallel.For(0, LS.N, i =>
            {
                Lumf.SumbModal(i, prog.LS.M); // Imposta x soluzione di k x1 = M x
            });

            do
            {
                // Solves K x = b using the factorisation made in EigProb.
                LS.Solve();

                // Deflating again after every solve stops rounding from pulling x back towards
                // modes already found.
                InitialVect(LS, EigVect, ref nModiCalcolati, new double[nModiCalcolati]);

                // b still holds the load of this solve, so this is x_old·M·x_new.
                Norm = Lumf.b ^ Lumf.x;


                Parallel.For(0, LS.N, i =>
                {
                    LS.SetB(i, 0);
                });



                // Rebuilds b as M times the new x, ready for the next solve and for the mass norm
                // below.
                Parallel.For(0, LS.N, i =>
                {
                    LS.SumbModal(i, prog.LS.M);
                });

                Min_Tencions = Norm;
                Norm = Lumf.b ^ Lumf.x;
                // Because K x_new = M x_old, the ratio x_old·M·x_new / x_new·M·x_new equals
                // x_new·K·x_new / x_new·M·x_new, the Rayleigh quotient that estimates the
                // eigenvalue.
                Min_Tencions /= Norm;

            

                Norm = Math.Pow(Norm, 0.5);

        

                // Dividing both b and x by sqrt(x·M·x) gives x unit mass-norm and keeps b equal to
                // M x.
                Parallel.For(0, LS.N, i =>
                {
                    LS.SetB(i, LS.GetB(i) / Norm);
                });


                Traccia_Deformata_Forzata = Min_Tencions;


                iter++;

                Parallel.For(0, LS.N, i =>
                {
                    LS.SetX(i, LS.GetX(i) / Norm);
                });

         

                if (Controlla_Displacement)
                {
                    // Relative eigenvalue change times 10000: going from 100 to 101 gives about
                    // 99.
                    Errore = 10000 * Math.Abs(Min_Tencions - Precedente_Errore_Tencions) / Min_Tencions;
                    Precedente_Errore_Tencions = Min_Tencions;
                    prog.ValueGraphErrorEvent_RaiseEvent(iter, Errore, prog.DOF, prog.ErrorDOF);
                }

                if (Controlla_Tensions)
                {

                 
                    // The residual norm of K x − λ M x is computed with full N by N loops, so each
                    // iteration under this criterion costs order N squared.
                    Max_Displacement = 0;

                    for (int i = 0; i < LS.N; i++)
                    {
                        double residualRow = 0;
                        for (int j = 0; j < LS.N; j++)
                        {
                            residualRow = residualRow + (LS.ReadK(i, j) * LS.GetX(j) - Traccia_Deformata_Forzata * prog.LS.M.Read(i, j) * LS.GetX(j));
                        }

                        Max_Displacement += residualRow * residualRow;
                    }

                    Max_Displacement = Math.Pow(Max_Displacement, 0.5);


                    // On the first iteration the previous residual is 0, so the relative change is
                    // exactly 1.
                    Errore_Displacement = Math.Abs(Max_Displacement - Precedente_Errore_Displacement) / Max_Displacement;

                    Precedente_Errore_Displacement = Max_Displacement;
                 
                    prog.ValueGraphErrorEvent_RaiseEvent(iter, Errore_Displacement, prog.DOF, prog.ErrorDOF);

                }

                // Rescales the vector to unit Euclidean length, the scaling InitialVect's
                // projections assume; b keeps its old scale, which only scales the next solution
                // and leaves the Rayleigh quotient unchanged.
                Norm = LS.GetxNorm(2);
             
                for (int i = 0; i < LS.N; i++)
                {
                    double val2 = LS.GetX(i) / Norm;
                    LS.SetX(i, val2); // Normalizzo il valore di x perchè deve essere normalizzato in un problema di autovalori, lo normalizzo per avere la norma pari ad 1
                    EigVect[nModiCalcolati * LS.N + i] = val2;
                }


                // Overwritten on every iteration, so the slot ends up holding the last estimate.
                EigValR[nModiCalcolati] = Traccia_Deformata_Forzata; // Salvo il mio nuovo autovalore

                // convergenzaDis means "keep iterating": each test below can only keep it true or
                // turn it false.
                convergenzaDis = true;
                if (Controlla_Displacement)
                {
                    convergenzaDis = convergenzaDis && (Errore > an.ConvergenceTolerance); // Condizione di convergenza: l'errore rispetto a met3odo direzione inversa del passo precedente deve ssere diminuito di un tot.


                    if ((nModiCalcolati > 0) && (!convergenzaDis)) // condizione soddisfatta per i modi successivi al primo
                    {
                        // A new eigenvalue within 0.5% of the previous mode is accepted: deflation
                        // keeps its vector apart from the earlier modes, so it is a repeated one.
                        double diff = Math.Abs(EigValR[nModiCalcolati - 1] - EigValR[nModiCalcolati]) / EigValR[nModiCalcolati - 1];

                        if (diff < 0.005) //% Calcolo se ho consesguito la convergenza di almeno un autovalore                      
                        {
                            convergenzaDis = false;
                        }
                        else
                        {
                            // Controllo che l'autovalore non sia troppo diverso rispetto agli atri calcolati
                            double a2 = EigValR[0];
                            // The iteration continues while the new value sits below the first
                            // mode's: with EigValR[0] = 100 and tolerance 0.01, it goes on while
                            // the estimate is under 99.
                            convergenzaDis = (EigValR[nModiCalcolati] < a2 * (1 - an.ConvergenceTolerance));
                        }
                    }

                    double _tmp = Errore - Precedente_Errore;
                    // Extrapolates the error linearly to the tolerance: at iteration 3, going from
                    // error 100 to 50 with tolerance 1 gives about 3.98 expected iterations and
                    // 75%.
                    Dim_SottoProblema = Math.Max(iter, iter + (an.ConvergenceTolerance - Errore) / _tmp);
                    
                    percent = 100 * iter / Dim_SottoProblema;

                    ProgressAnalysisEvent_RaiseEvent(percent);


                    Precedente_Errore = Errore;

                }

                if (Controlla_Tensions)
                {
                    if (iter == 1)
                    {
                        // The residual threshold is half the residual of the first iteration,
                        // fixed for the rest of this mode.
                        Soglia_Displacement = Max_Displacement / 2;

                    }

                    // Stopping needs both a small relative change and a residual at or below that
                    // threshold.
                    convergenzaDis = convergenzaDis && (Errore_Displacement > an.ConvergenceTolerance || Max_Displacement > Soglia_Displacement);

                    Dim_SottoProblema = Errore_Displacement - Precedente_Errore;

                    Dim_SottoProblema = Math.Max(iter, iter + (an.ConvergenceTolerance - Errore_Displacement) / Dim_SottoProblema);

                    percent = 100 * iter / Dim_SottoProblema;

                    if (percent > 90)
                        percent = 90;

                    ProgressAnalysisEvent_RaiseEvent(percent);

                    Precedente_Errore = Errore_Displacement;
                }


                // The iteration limit ends the loop whatever the error.
                convergenzaDis = convergenzaDis && (iter < an.MaxIterations);

            }
            while (convergenzaDis && !prog.toStop);

            // A mode that meets tolerance on exactly the last allowed iteration still fails this
            // test, because iter then equals MaxIterations.
            if ((!prog.toStop) && (iter < an.MaxIterations) && (Norm != 0)) // Modo trovato
            {
                prog.NewModeAnalysisEvent_RaiseEvent(an.Key, 1, nModiCalcolati);

                str = "======================================================";
                LogAnalysisEvent_RaiseEvent(str);

                if (Controlla_Displacement)
                    Errore_Displacement = Errore;

                // Advancing the caller's counter makes the next call deflate against this mode and
                // write the next EigVect and EigValR slots.
                nModiCalcolati = nModiCalcolati + 1;
                str = "Mode " + nModiCalcolati + " is found: Error = " + Errore_Displacement + " < Tolerance =" + an.ConvergenceTolerance + " at iteration " + iter;
                LogAnalysisEvent_RaiseEvent(str);
                Logger.Log("Analysis: " + an.Name + ", " + str);

                return Tipi.AnalysisStateExitEnum.Converged;
            }
            else
            {
                str = "======================================================";
                LogAnalysisEvent_RaiseEvent(str);
                str = "Mode " + nMode + " is not found: max number of iterations reached. Error = " + Max_Displacement + " > Tolerance =" + an.ConvergenceTolerance + " at the " + iter + " iteration.";
                LogAnalysisEvent_RaiseEvent(str);
                Logger.Log("Analysis: " + an.Name + ", " + str);

                // A user stop is reported before the iteration limit and before a zero norm.
                if (prog.toStop)
                    return Tipi.AnalysisStateExitEnum.byUser; // canceled by user

                if (iter == an.MaxIterations)
                    return Tipi.AnalysisStateExitEnum.LargeIterations; // MaxIterationREached

                if (Norm == 0)
                    return Tipi.AnalysisStateExitEnum.DivByZero; // DivByZero

                return Tipi.AnalysisStateExitEnum.NotConvergedUnknown; // UnknownError
            }
        }

        /// <summary>
        /// Removes from LS.x its component along each of the first nVect stored modes, using the
        /// plain dot product; alfa must have at least nVect entries. Every coefficient is taken
        /// from the incoming x before any subtraction, and nVect = 0 leaves x unchanged.
        /// </summary>
        internal void InitialVect(LinearSystem LS, double[] EigVect, ref int nVect, double[] alfa)
        {

            for (int IJ = 0; IJ < nVect; IJ++)
            {
                alfa[IJ] = 0;
                for (int i = 0; i < LS.N; i++)
                {
                    alfa[IJ] = alfa[IJ] + EigVect[IJ * LS.N + i] * LS.GetX(i);
                }
            }

            for (int IJ = 0; IJ < nVect; IJ++)
                for (int i = 0; i < LS.N; i++)
                    LS.SetX(i, LS.GetX(i) - alfa[IJ] * EigVect[IJ * LS.N + i]);


        }

        /// <summary>
        /// Gamma is the ratio x·M·tmp / x·M·x, with x the current solution in LS, and _M is Gamma
        /// squared times x·M·x; the full double loop reads every entry of the mass matrix.
        /// </summary>
        internal void ModalQuantities(LinearSystem LS, Program p, Collections Collection, Tipi.DirectionEnum dir, out double Gamma, out double _M)
        {
            Gamma = 0;
        
            int j;
            int i;
            double[] tmp = new double[LS.N];
            double top_Gamma = 0;
            double low_Gamma = 0;
            for (i = 0; i < LS.N; i++)
            {
                for (j = 0; j < LS.N; j++)
                {
                        top_Gamma = top_Gamma + (LS.GetX(i) * (p.LS.M.Read(i, j)) * tmp[j]);
                        low_Gamma = low_Gamma + (LS.GetX(i) * (p.LS.M.Read(i, j)) * LS.GetX(j));
                }
            }

            Gamma = top_Gamma / low_Gamma;

            _M = Gamma * Gamma * low_Gamma;
        }
    }
}
