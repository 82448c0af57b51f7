/*
 * Runs a transient dynamic analysis on top of IncrementalIntegrator. A factory picks the Newmark,
 * HHT2 or Wilson subclass, and init fixes the time window from either a tabulated load function or
 * a moving schema. Each step, ApplyLoadDomain adds the load increment to ModelManager.Fext, either
 * as ground-acceleration increments times mass and direction vectors or as schema loads
 * regenerated at the advanced position. With classic damping, DetermineDampingCoefficient must
 * fill a before ComputeC builds C from it. The energy getters add each call's share to running
 * totals, and the empty virtual hooks are left for subclasses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MatrixManager;
using Objects;
using Objects.Analyses;
using Objects.Loads;
using EventLoggerAndDebug;

using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using ModelManagement.Load;
using ModelLibrary;
using ModelLibrary.Wizard.Bridge;

namespace SolverRuntime.Integrator
{
   internal class TransientIntegrator : IncrementalIntegrator
   {
      /// <summary>
      /// Time at the start of the current step; advancing it is left to callers, since nothing here
      /// changes it after init.
      /// </summary>
      internal double _CurrentTime;
      internal double _deltaTime;
      /// <summary>
      /// End time of the analysis window set by init.
      /// </summary>
      internal double _LastTime;
      /// <summary>
      /// Copied from the dynamic load and multiplied into every ground-acceleration value read from
      /// the load function.
      /// </summary>
      internal double ScaleFactor;

      internal DynamicLoad dynamicLoad;
      /// <summary>
      /// Only one of schema and loadDynamicFunction is expected per load; ApplyLoadDomain tests
      /// loadDynamicFunction first.
      /// </summary>
      internal Schema schema;
      internal LoadDynamicFunction loadDynamicFunction;

      /// <summary>
      /// Added entry by entry to Fext for DOFs 0..LS.N-1 on every ApplyLoadDomain call, so it must
      /// be allocated with at least LS.N entries first.
      /// </summary>
      internal Vector StepDynamicLoad;

      /// <summary>
      /// Vettore forze dinamiche ricalcato in RHS
      /// </summary>
      internal Vector Fdyn;
      /// <summary>
      /// Classic damping coefficients: a[0] multiplies the mass matrix and a[1] multiplies Ki;
      /// stays null until DetermineDampingCoefficient handles a Rayleigh or Newmark criterion.
      /// </summary>
      internal double[] a;
      /// <summary>
      /// Circular frequencies in rad/s; under Rayleigh the second slot is set to -1 because only
      /// one frequency is used.
      /// </summary>
      internal double[] Frequencies;

      internal Vector dU;
      /// <summary>
      /// Acceleration vector; filled by ComputeInitialAcceleration and added into UdotdotEn by
      /// GetEi.
      /// </summary>
      internal Vector A;
      internal Vector dUstep;

      /// <summary>
      /// Running energy totals; the getters add to them and never reset them.
      /// </summary>
      internal double _Et;
      internal double _Ei;
      internal double _Evd;
      /// <summary>
      /// Work vectors that hold a matrix-vector product during the matching energy getter.
      /// </summary>
      internal Vector Et;
      internal Vector Ei;
      internal Vector Evd;
      internal Vector dUEn;
      internal Vector UdotEn;
      internal Vector UdotdotEn;

      #region Proprieta'

      /// <summary>
      /// Any IntegrationMethod other than HHT or Wilson falls back to Newmark; the analysis and
      /// combination are stored on State before the instance is returned.
      /// </summary>
      internal static TransientIntegrator NewTransientIntegrator(Analysis an, int Combination)
      {
         TransientIntegrator tr = null;

         switch (an.IntegrationMethod )
         {
            case IntegratorEnum.NewmarkMethod:
               tr = new Newmark();
               break;

            case IntegratorEnum.HHTmethod:
               tr = new HHT2();
               break;

            case IntegratorEnum.WilsonMethod:
               tr = new Wilson();
               break;

            default:
               tr = new Newmark();
               break;
         }
         
         tr.State.Analysis = an;
         tr.State.Combination = Combination;

         return tr;
      }

      #endregion

      #region Methods

      internal void init(Collections Collections, Analysis an, DynamicLoad dyn )
      {
         dynamicLoad = dyn;
         ScaleFactor = dyn.ScaleFactor;

         // The key is checked first so that a missing template raises KeyNotFoundException with a
         // message naming the analysis field.
         if (!Collections.Templates.ContainsKey(dyn.LoadFunctionKey))
            throw new KeyNotFoundException("Error in Analysis.DynamicLoad.LoadFunctionKey");

         loadDynamicFunction = 
            Collections.Templates[dyn.LoadFunctionKey] as LoadDynamicFunction;
         if (loadDynamicFunction != null)
         {
            _deltaTime = an.AnalysisStepSize;
            // Tabulated load: the window spans the first to the last sample time, so Values must
            // contain at least one sample.
            _CurrentTime = loadDynamicFunction.Values.First().Time ;
            _LastTime = loadDynamicFunction.Values.Last().Time;
         }

         schema = Collections.Templates[dyn.LoadFunctionKey] as Schema;
         if (schema != null)
         {
            _deltaTime = an.AnalysisStepSize;
            _CurrentTime = 0;
            // Moving schema: the run lasts as long as the schema takes to cross the bridge length
            // at its velocity, then is snapped to a whole number of steps via
            // Operations.Arrotonda.
            _LastTime = ModelLibrary.Model.wizardBridge.getLenghtBridge() / schema.Velocity;
            _LastTime = Operations.Arrotonda(_LastTime / _deltaTime) * _deltaTime;
         }
      }

      internal virtual void domainChanged(Collections Collections, Analysis an, int size )
      {      
      }

      internal virtual void ComputeFdyn(Program p)
      {
      }

      /// <summary>
      /// On the first call, C and deltaC are created on K's sparsity mask, so their Ax arrays line
      /// up entry by entry with K and with each other. From step 2 on, deltaC ends up as C_new -
      /// C_old: it is first set to -C_old, C is rebuilt, and then C_new is added back.
      /// </summary>
      internal void ComputeC(Program p)
      {
         bool HasC = false;
         LinearSystem LS = p.LS;
         if (LS.C == null)
         {
            LS.C = new SparseMatrix();
            LS.C.Mask = LS.K.Mask;
            LS.C.MapSparseMatrix();
            LS.deltaC = new SparseMatrix();
            LS.deltaC.Mask = LS.K.Mask;
            LS.deltaC.MapSparseMatrix();
            LS.deltaC.SetZero();
         }
         else
            if (State.Step > 1)
            {   
               // di ogni variazione sommata all rhs bisogna portarsi dietro il delta
               HasC = true;
               for (int i = 0; i < LS.C.NE; i++)
               {
                  LS.deltaC.Ax[i] = -LS.C.Ax[i];
               }
            }
         
         
         // C is rebuilt from zero each time, so its old contents must already be saved in deltaC
         // when HasC is set.
         LS.C.SetZero();                  

         if (State.Analysis .DampingMatrixClassic)
         {            
            if (State.Analysis.DampingCriterion == DampingCriterionEnum.Rayleigh ||
               State.Analysis.DampingCriterion == DampingCriterionEnum.Newmark)
            {
               // Classic damping C = a[0]·M + a[1]·Ki; uses a as left by
               // DetermineDampingCoefficient.
               LS.C.SumMatrix(p.LS.M, a[0]);
               LS.C.SumMatrixKi(p.LS.Ki, a[1] );
            }            
         }

         if (State.Analysis.DampingMatrixNonClassic)
         {
            ModelManager.AssembleNonClassicC(LS);
         }

         if (HasC)
         {
            for (int i = 0; i < LS.C.NE; i++)
            {
               LS.deltaC.Ax[i] += LS.C.Ax[i];
            }
         }

      }

      /// <summary>
      /// Rolls U back to the committed state and hands the correction U_commited - U to the linear
      /// system through SetX before each element, vertex and restraint reverts its own state
      /// against LS.
      /// </summary>
      internal void revertToLastCommit(Collections Collections, LinearSystem LS)
      {
         Vector deltaU = U_commited - U;
         U.CopyFrom(U_commited);
         LS.SetX(deltaU);

         #region Calcolo stati plastici
         foreach (Quad quad in Collections.Quads.Collection.Values)
         {
            quad.revertToLastCommit(LS);
         }
         foreach (Interface interf in Collections.Interfaces.Collection.Values)
         {
            interf.revertToLastCommit(LS);
         }
         foreach (Truss truss in Collections.Truss.Collection.Values)
         {
            truss.revertToLastCommit(LS);
         }
         foreach (Vertex vertex in Collections.Vertices.Collection.Values)
         {
            vertex.revertToLastCommit(LS);
         }
         foreach (Restraint restraint in Collections.Restraints.Collection.Values)
         {
            restraint.revertToLastCommit(LS);
         }	
         #endregion

      }

      /// <summary>
      /// Formats a value to four decimals for the log lines.
      /// </summary>
      private string arrotonda(double v)
      {
          return  Operations.ArrotondaNumero(v, 4, "F");
      }

      /// <summary>
      /// Builds this step's external-load increment in ModelManager.Fext, then adds StepDynamicLoad
      /// and calls UpdatePtarget, which runs in both branches.
      /// </summary>
      internal void ApplyLoadDomain(Program p, Collections Collections, Analysis an)
      {         
         int Combination = State.Combination;
         if (loadDynamicFunction != null)
         {
            double dAx, dAy, dAz;
            GetIncrement(out dAx, out dAy, out dAz, an);

            // The logged accelerations are the increments divided by 100 and labelled m/s².
            p.LogAnalysisEvent_RaiseEvent("Time " + arrotonda(_CurrentTime) + " sec solving: dAx=" + arrotonda(dAx/100) + " m/s², dAy=" + arrotonda(dAy/100) + " m/s², dAz=" + arrotonda(dAz/100) + " m/s²"); 
            // Effective ground load: for each DOF i this adds -dAx times the sum of M's stored
            // entries in slot i (from GetAp(i) to GetAp(i+1)) weighted by Ex at their indices,
            // i.e. row i of -dAx·M·Ex. A zero increment skips the pass entirely.
            if (dAx != 0)
            {
               int j1, j2;
               LinearSystem LS = p.LS;
               for (int i = 0; i < p.LS.N; i++)
               {
                  j1 = p.LS.M.GetAp(i);
                  j2 = p.LS.M.GetAp(i + 1);
                  for (int j = j1; j < j2; j++)
                  {                     
                     double x = Convert.ToDouble(LS.Ex[p.LS.M.GetAi(j)]);                   
                     ModelManager.Fext[i] += -dAx * p.LS.M.GetAx(j) * x;
                  }
               }
            }

            if (dAy != 0)
            {
               int j1, j2;
               LinearSystem LS = p.LS;
               for (int i = 0; i < p.LS.N; i++)
               {
                  j1 = p.LS.M.GetAp(i);
                  j2 = p.LS.M.GetAp(i + 1);
                  for (int j = j1; j < j2; j++)
                  {                      
                     double y = Convert.ToDouble(LS.Ey[p.LS.M.GetAi(j)]);                   
                     ModelManager.Fext[i] += -dAy * p.LS.M.GetAx(j) * y;
                  }
               }
            }

            if (dAz != 0)
            {
               int j1, j2;
               LinearSystem LS = p.LS;
               for (int i = 0; i < p.LS.N; i++)
               {
                  j1 = p.LS.M.GetAp(i);
                  j2 = p.LS.M.GetAp(i + 1);
                  for (int j = j1; j < j2; j++)
                  {                     
                     double z = Convert.ToDouble(LS.Ez[p.LS.M.GetAi(j)]);                    
                     ModelManager.Fext[i] += -dAz * p.LS.M.GetAx(j) * z;
                  }
               }
            }
         }

         else if (schema != null)
         {
             // Position reached by the schema at the end of the step; loads are regenerated there
             // and reassembled into the load vector.
             float v1 = schema.Velocity * (float)(_CurrentTime + _deltaTime);
             ModelLoadOperations.GenerateLoadsForceAnalysis(Collections, an, Combination, v1, false);
             ModelManager.AssembleLoad(p, Collections);           
         }

         for (int i = 0; i < p.LS.N; i++)
         {
             ModelManager.Fext[i] += StepDynamicLoad.Get(i);
         }
         UpdatePtarget(p, Collections, an, Combination, Iteration); 
      }

      /// <summary>
      /// Returns the change in ground acceleration per axis over [t, t+dt], scaled by ScaleFactor,
      /// and also by DynamicTheta for Wilson. Example: Value1 interpolated as 10 at t and 30 at
      /// t+dt with ScaleFactor 1.5 gives an increment of 30.
      /// </summary>
      internal void GetIncrement(out double dAx, out double dAy, out double dAz, Analysis an)
      {
         double scale = 0;
         if (an.IntegrationMethod == IntegratorEnum.WilsonMethod)
         {
            scale = an.DynamicTheta * ScaleFactor;
         }
         else if (an.IntegrationMethod == IntegratorEnum.HHTmethod)
         {
            scale = ScaleFactor;
         }
         else 
         {
            scale = ScaleFactor;
         }

         dAx = 0;
         dAy = 0;
         dAz = 0;

         float time, Ax1, Ay1;

         float[] Times = loadDynamicFunction.Values.Select(x => x.Time).ToArray();
         float[] Values1 = loadDynamicFunction.Values.Select(x => x.Value1).ToArray();
         float[] Values2 = loadDynamicFunction.Values.Select(x => x.Value2).ToArray();
         float[] Values3 = loadDynamicFunction.Values.Select(x => x.Value3).ToArray();

         // Despite its name, time holds the increment of Value1; Ax1 and Ay1 hold those of Value2
         // and Value3.
         time = Operations.Interpola(Times, Values1, Convert.ToSingle(_CurrentTime + _deltaTime)) -
                Operations.Interpola(Times, Values1, Convert.ToSingle(_CurrentTime));
         Ax1 = Operations.Interpola(Times, Values2, Convert.ToSingle(_CurrentTime + _deltaTime)) -
               Operations.Interpola(Times, Values2, Convert.ToSingle(_CurrentTime));
         Ay1 = Operations.Interpola(Times, Values3, Convert.ToSingle(_CurrentTime + _deltaTime)) -
               Operations.Interpola(Times, Values3, Convert.ToSingle(_CurrentTime));

         // DirValueN names the axis (0 = x, 1 = y, 2 = z) that column N drives; for each axis the
         // first matching column in order 1, 2, 3 wins, and an axis no column names stays 0.
         // Example: DirValue1 = 2 and DirValue2 = 0 give dAx from Value2 and dAz from Value1.
         if (loadDynamicFunction.DirValue1 == 0)
            dAx = scale * time;
         else if (loadDynamicFunction.DirValue2 == 0)
            dAx = scale * Ax1;
         else if (loadDynamicFunction.DirValue3 == 0)
            dAx = scale * Ay1;

         if (loadDynamicFunction.DirValue1 == 1)
            dAy = scale * time;
         else if (loadDynamicFunction.DirValue2 == 1)
            dAy = scale * Ax1;
         else if (loadDynamicFunction.DirValue3 == 1)
            dAy = scale * Ay1;

         if (loadDynamicFunction.DirValue1 == 2)
            dAz = scale * time;
         else if (loadDynamicFunction.DirValue2 == 2)
            dAz = scale * Ax1;
         else if (loadDynamicFunction.DirValue3 == 2)
            dAz = scale * Ay1;
      }

      internal virtual void NewStep(Program p, Collections Collections, LinearSystem LS, Analysis an,  int step)
      {         
      }

      /// <summary>
      /// Commit del passo
      /// </summary>
      internal virtual bool Commit(Program prog, Collections Collections, Analysis an, double[] point0, int step)
      {
         return true;
      }

      /// <summary>
      /// Fills a and Frequencies from the analysis damping data; any other criterion leaves them as
      /// they were.
      /// </summary>
      internal void DetermineDampingCoefficient(Analysis an, DampingCriterionEnum dampingCriterion)
      {
         if (DampingCriterionEnum.Rayleigh  == dampingCriterion)
         {
            Frequencies  = new double[2];
            a = new double[2];
            Frequencies[0] = an.FirstFrequency * 2 * Math.PI;
            Frequencies[1] = -1;

            a[0] = 0;
            // Stiffness-proportional only, a1 = 2ζ/ω. Example: 2 Hz gives ω ≈ 12.566, and ζ = 0.05
            // gives a1 ≈ 0.00796.
            a[1] = 2 * an.DampingRatio1 / Frequencies[0];
         }         
         else if (dampingCriterion == DampingCriterionEnum.Newmark)
         {
            Frequencies  = new double[2];
            double[] dampingRatio = new double[Frequencies.Length];

            //E' fondamentale che venga prima il periodo minore
            a = new double[Frequencies.Length];
            Frequencies[0] = an.FirstFrequency * 2 * Math.PI;
            Frequencies[1] = an.SecondFrequency * 2 * Math.PI;

            dampingRatio[0] = an.DampingRatio1;
            dampingRatio[1] = an.DampingRatio2;

            // The two frequencies must differ, since both formulas divide by ω2² - ω1². Example:
            // ω1 = 10, ω2 = 30, ζ1 = ζ2 = 0.05 give a0 = 0.75 and a1 = 0.0025, and a0/(2ω) +
            // a1·ω/2 returns 0.05 at both frequencies.
            a[0] = 2 * Frequencies[0] * Frequencies[1] * (dampingRatio[0] * Frequencies[1] - dampingRatio[1] * Frequencies[0]) / (Frequencies[1] * Frequencies[1] - Frequencies[0] * Frequencies[0]);
            // Both coefficients use both damping ratios, so each frequency gets its own ratio.
            a[1] = 2 * (dampingRatio[1] * Frequencies[1] - dampingRatio[0] * Frequencies[0]) / (Frequencies[1] * Frequencies[1] - Frequencies[0] * Frequencies[0]);            
         }
      }

      internal virtual void GetEnergy(Program prog, Analysis an, Collections Collections, int step)
      {         
      }

   
      internal virtual void PrintToFile()  
      {         
      }   

      /// <summary>
      /// Adds (M·dUEn)_i times minus the average of the previous and current ground acceleration,
      /// weighted by the direction vectors, to _Et; returns 0 when Et has not been allocated.
      /// </summary>
      internal override double GetEt(Program p, Analysis an)
      {
         if (Et == null)   
            return 0;

         double ddUx, ddUy, ddUz;
         double ddUxprev, ddUyprev, ddUzprev;
         GetGroundAcceleration(out ddUx, out ddUy, out ddUz, out ddUxprev, out ddUyprev, out ddUzprev, an);

         LinearSystem LS = p.LS;
         Et.Zero();
         Et.AddProductMatrix(p.LS.M, dUEn, 1.0);         
         for (int i = 0; i < p.LS.N; i++)
         {
            _Et += Et[i] * -(ddUx + ddUxprev) / 2.0 * Convert.ToDouble(LS.Ex[i]);
            _Et += Et[i] * -(ddUy + ddUyprev) / 2.0 * Convert.ToDouble(LS.Ey[i]);
            _Et += Et[i] * -(ddUz + ddUzprev) / 2.0 * Convert.ToDouble(LS.Ez[i]);
         }

         return _Et;
      }

      internal override double GetEi(Program p)
      {
         if (Ei == null)   
            return 0;

         Ei.Zero();
         // UdotdotEn becomes its prior contents plus A, and halving in the sum below averages the
         // two, so the caller must have loaded UdotdotEn beforehand.
         UdotdotEn.addVector(1.0, A, 1.0);         
         Ei.AddProductMatrix(p.LS.M, UdotdotEn, 1.0);
         for (int i = 0; i < p.LS.N; i++)
         {
            _Ei += Ei[i] * dUEn[i] / 2.0;
         }

         return _Ei;
      }

      internal override double GetEvd(Program p)
      {
         if(Evd == null)
            return 0;

         if (State.Analysis.DampingMatrixClassic && a != null)
         {
            Evd.Zero();
            // Same averaging as GetEi: UdotEn gains V, and the /2 below halves the sum.
            UdotEn.addVector(1.0, V, 1.0);

            Evd.AddProductMatrix(p.LS.M, UdotEn, a[0]);
            Evd.ProductMatrix(p.LS, UdotEn, a[1]);

            for (int i = 0; i < p.LS.N; i++)
            {
               _Evd += Evd[i] * dUEn[i] / 2.0;
            }
         }

         // Interface contributions come from the model singleton's collections; each interface is
         // marked Computed for this step and analysis after it reports its share.
         if (State.Analysis.DampingMatrixNonClassic)
         {
            foreach (Interface interf in ModelLibrary.Model.GetIstance().Collections.Interfaces.Collection.Values)            
            {
               _Evd += interf.ComputeInterfaceEvd(U, V, U_commited, Step, State.Analysis.Name);              
               interf.Computed(Step, State.Analysis.Name);              
            }
         }

         return _Evd;
      }

      /// <summary>
      /// Returns scaled absolute ground accelerations at t and at t - dt, using the column-to-axis
      /// mapping of GetIncrement. Unlike GetIncrement, an unlisted integration method leaves scale
      /// at 0, so every output is 0.
      /// </summary>
      internal void GetGroundAcceleration(out double Ax, out double Ay, out double Az, out double Axprev, out double Ayprev, out double Azprev, Analysis an)
      {
         double scale = 0;
         if (an.IntegrationMethod  == IntegratorEnum.WilsonMethod)
         {
            scale = an.DynamicTheta * ScaleFactor;
         }
         else if (an.IntegrationMethod == IntegratorEnum.NewmarkMethod)
         {
            scale = ScaleFactor;
         }
         else if (an.IntegrationMethod == IntegratorEnum.HHTmethod)
         {
            scale = ScaleFactor;
         }

         Ax = 0;
         Ay = 0;
         Az = 0;
         Axprev = 0;
         Ayprev = 0;
         Azprev = 0;

         float time, Ax1, Ay1, Axprev1, Ayprev1, Azprev1;

         float[] Times = loadDynamicFunction.Values.Select(x => x.Time).ToArray();
         float[] Values1 = loadDynamicFunction.Values.Select(x => x.Value1).ToArray();
         float[] Values2 = loadDynamicFunction.Values.Select(x => x.Value2).ToArray();
         float[] Values3 = loadDynamicFunction.Values.Select(x => x.Value3).ToArray();

         Axprev1 = Operations.Interpola(Times, Values1, Convert.ToSingle(_CurrentTime - _deltaTime));
         Ayprev1 = Operations.Interpola(Times, Values2, Convert.ToSingle(_CurrentTime - _deltaTime));
         Azprev1 = Operations.Interpola(Times, Values3, Convert.ToSingle(_CurrentTime - _deltaTime));

         time = Operations.Interpola(Times, Values1, Convert.ToSingle(_CurrentTime));
         Ax1 = Operations.Interpola(Times, Values2, Convert.ToSingle(_CurrentTime));
         Ay1 = Operations.Interpola(Times, Values3, Convert.ToSingle(_CurrentTime));

         if (loadDynamicFunction.DirValue1 == 0)
         {
            Ax = scale * time;
            Axprev = scale * Axprev1;
         }
         else if (loadDynamicFunction.DirValue2 == 0)
         {
            Ax = scale * Ax1;
            Axprev = scale * Ayprev1;
         }
         else if (loadDynamicFunction.DirValue3 == 0)
         {
            Ax = scale * Ay1;
            Axprev = scale * Azprev1;
         }
         if (loadDynamicFunction.DirValue1 == 1)
         {
            Ay = scale * time;
            Ayprev = scale * Axprev1;
         }
         else if (loadDynamicFunction.DirValue2 == 1)
         {
            Ay = scale * Ax1;
            Ayprev = scale * Ayprev1;
         }
         else if (loadDynamicFunction.DirValue3 == 1)
         {
            Ay = scale * Ay1;
            Ayprev = scale * Azprev1;
         }
         if (loadDynamicFunction.DirValue1 == 2)
         {
            Az = scale * time;
            Azprev = scale * Axprev1;
         }
         else if (loadDynamicFunction.DirValue2 == 2)
         {
            Az = scale * Ax1;
            Azprev = scale * Ayprev1;
         }
         else if (loadDynamicFunction.DirValue3 == 2)
         {
            Az = scale * Ay1;
            Azprev = scale * Azprev1;
         }

      }

      /// <summary>
      /// Sets A = (Pvert + b) / M_ii for each DOF, after GetResistingForce has run on LS. If Pvert
      /// is missing it logs and returns, leaving A unchanged.
      /// </summary>
      internal void ComputeInitialAcceleration(Program p, Collections collections, Vector V, double[] DampingCoefficient)
      {
         #region Calcolo dell'accelerazione iniziale
         {
            if (ModelManager.Pvert == null)
            {
               Logger.Log("TransientIntegrator.ComputeInitialAcceleration(): Impossibile applicare le accelerazioni iniziali perchè non è stato possibile leggere la risposta dell'analisi Vert", DebugLevel.Critical);
               return;
            }

            int N = p.LS.N;
            Vector Fdyn1 = new Vector(N);        

            ModelManager.GetResistingForce(collections, p.LS);

            for (int i = 0; i < p.LS.N; i++)
            {
               Fdyn1[i] = ModelManager.Pvert[i] + p.LS.b[i];               
            }

            //Trovo l'accelerazione iniziale
            for (int i = 0; i < N; i++)
            {
               // DOFs whose mass diagonal is zero are skipped and keep their current A value,
               // which avoids dividing by zero.
               if (p.LS.M.Read(i, i) != 0)
                  A[i] = Fdyn1[i] / p.LS.M.Read(i, i);
            }

         } 
         #endregion
      }

      #endregion
   }

   
}
