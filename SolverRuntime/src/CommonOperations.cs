/*
 * Saves the state of a structural model at each analysis step or mode to a database, and resets,
 * updates, commits and weighs the model's elements between steps. The modal and nonlinear entry
 * points both call AddStateElements, which walks each element collection and inserts one state
 * record per element, keyed by analysis, combination and step, through the static
 * DBManagement.DatabaseManager.database instance. Spring records go through AddStateSpring, which
 * picks its table from the static lastStep flag, so AddStateElements must set that flag before any
 * spring is written. SetInitial, UpdateUElem and Commit walk the same collections to reset element
 * status, pass them the linear system, and commit their state.
 */
using ModelManagement.ComputationalElementsOperations;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UtilityLibrary;
using Vector3 = Microsoft.Xna.Framework.Vector3;

namespace SolverRuntime
{
    public static class CommonOperations
    {
        /// <summary>
        /// Set at the start of every AddStateElements call and read when spring records are
        /// inserted, to choose SpringStateVertical (last step) or SpringStates. It is static and
        /// outlives the call, so a spring insert made outside AddStateElements uses whatever value
        /// the last call left, and concurrent calls on different models share it.
        /// </summary>
        static bool lastStep;
        /// <summary>
        /// Saves model points and element state for one mode, with the mode number IdModo in the
        /// step slot and LastStep false, so every element snapshot is written. Modal values and
        /// shape rows are added only when IdModo is non-zero and mv is supplied.
        /// </summary>
        internal static void AddStateModalAnalysis(MatrixManager.LinearSystem LS, ModelLibrary.Collections collections, int AnalysisKey, int Combination, int IdModo, Objects.ElementStates.ModalValues mv)
        {
            // A mode has no velocity or acceleration vectors, so null is passed for both, and save
            // is forced to true.
            ModelPointOperations.AddStateModelPoints(collections, AnalysisKey, Combination, IdModo, null, null, true);
            AddStateElements(collections, AnalysisKey, Combination, IdModo, false);
            if (IdModo != 0 && mv != null)
            {
                // Modal rows are keyed with combination 1 whatever the Combination argument is,
                // and with the mode number as the step.
                mv.Set(AnalysisKey, 1, IdModo);
                DBManagement.DatabaseManager.database.Insert(DBManagement.DatabaseBase.Tables.ModalValues, mv);

                // One shape row per degree of freedom, read from the linear system's current
                // solution vector, so LS must hold this mode's shape when this is called. Example:
                // with LS.N = 3, three rows with Dof 0, 1 and 2 are inserted.
                for (int dof = 0; dof < LS.N; dof++)
                {
                    Objects.ElementStates.ModalShapeValues msv = new Objects.ElementStates.ModalShapeValues();
                    msv.IdModo = IdModo;
                    msv.Dof = dof;
                    msv.Val = LS.GetX(dof);
                    msv.Set(AnalysisKey, 1, IdModo);
                    DBManagement.DatabaseManager.database.Insert(DBManagement.DatabaseBase.Tables.ModalShapeValues, msv);

                }

            }
        }


        /// <summary>
        /// Runs in two phases. On a regular step (LastStep false) it writes the reaction sum, the
        /// model points and the element snapshots. On the closing call (LastStep true) it writes
        /// only spring records, which go to the vertical table, plus one U/V row per degree of
        /// freedom. With save false, only the AddStateModelPoints call runs, and save is passed on
        /// to it.
        /// </summary>
        public static void AddStateNonLinearAnalysis(ModelLibrary.Collections collections, int AnalysisKey, int Combination, int Step, MatrixManager.Vector U, MatrixManager.Vector V, MatrixManager.Vector A, Objects.Analyses.ReactionSum rsum, bool LastStep = false, bool save = true)
        {
            if (!LastStep)
            {
                if (save)
                {
                    // When no reaction sum is supplied, one is built from ModelManager.ComputeVb
                    // over the whole model before it is keyed and inserted.
                    if (rsum == null)
                        rsum = new Objects.Analyses.ReactionSum() { R = ModelManager.ComputeVb(collections) };
                    rsum.Set(AnalysisKey, Combination, Step);
                    DBManagement.DatabaseManager.database.Insert(DBManagement.DatabaseBase.Tables.ReactionSumStates, rsum);
                }
                ModelPointOperations.AddStateModelPoints(collections, AnalysisKey, Combination, Step, V, A, save);

            }
            // With LastStep true, AddStateElements writes no element snapshots, only the spring
            // records.
            if (save)
                AddStateElements(collections, AnalysisKey, Combination, Step, LastStep);

            //print the dofs on the last step
            if (save & LastStep)
            {
                //print allDOFS
                
                for (int dof = 0; dof < U.sz; dof++)
                {
                    // U must be non-null because U.sz sets the loop count. A null V is stored as
                    // 0, and A is not stored at all.
                    Objects.ElementStates.DynamicVectorsState dv = new Objects.ElementStates.DynamicVectorsState()
                    {
                        Dof = dof,
                        U = U[dof],
                        V = V != null ? V[dof] : 0,

                    };
                    // As with modal rows, the combination is fixed at 1 and only the step varies.
                    dv.Set(AnalysisKey, 1, Step);
                    DBManagement.DatabaseManager.database.Insert(DBManagement.DatabaseBase.Tables.DynamicVectorsState, dv);
                }

            }
        }


        /// <summary>
        /// Snapshots every element collection for one step. Each non-empty collection gets one
        /// state record per element when LastStep is false. Quads, interfaces, truss and frame
        /// sections also write spring records when saveSpringStatus is true, and interface MF
        /// springs are written on every call.
        /// </summary>
        internal static void AddStateElements(ModelLibrary.Collections collections, int AnalysisKey, int Combination, int Step, bool LastStep)
        {
            // This must come first: the spring helpers and the parallel interface insert read the
            // static copy to pick the spring table.
            lastStep = LastStep;
            // This reduces to LastStep || SaveAllSpringStatus. Example: with SaveAllSpringStatus
            // false, a regular step writes no spring rows, and the last step writes springs but no
            // element snapshots.
            bool saveSpringStatus = LastStep || (!LastStep && DefaultValues.SaveAllSpringStatus);

            if (collections.Quads.Count > 0)
            {
                foreach (Objects.Quad Quad in collections.Quads.Collection.Values)
                {
                    if (!LastStep)
                    {
                        Objects.ElementStates.QuadState QuadStatus = new Objects.ElementStates.QuadState();
                        QuadStatus.CopyFrom(Quad);
                        QuadStatus.Set(AnalysisKey, Combination, Step);
                        DBManagement.DatabaseManager.database.Insert(DBManagement.DatabaseBase.Tables.QuadStates, QuadStatus);

                    }
                    if (saveSpringStatus)
                        AddStateQuadDiagSpring(AnalysisKey, Combination, Step, Quad);

                }
            }

            // Fibers, vertices, restraints, solids and NodeC have no spring records here, so the
            // last step skips them entirely.
            if (collections.Fibers.Count > 0 && !LastStep)
            {
                foreach (Objects.Fiber Fiber in collections.Fibers.Collection.Values)
                {
                    Objects.ElementStates.FiberState FiberStatus = new Objects.ElementStates.FiberState();
                    FiberStatus.CopyFrom(Fiber);
                    FiberStatus.Set(AnalysisKey, Combination, Step);
                    DBManagement.DatabaseManager.database.Insert(DBManagement.DatabaseBase.Tables.FiberStates, FiberStatus);
                }
            }
            if (collections.Vertices.Count > 0 && !LastStep)
            {
                foreach (Objects.Vertex Vertex in collections.Vertices.Collection.Values)
                {

                    Objects.ElementStates.VertexState VertexStatus = new Objects.ElementStates.VertexState();
                    VertexStatus.CopyFrom(Vertex);
VertexStatus.Set(AnalysisKey, Combination, Step); 
DBManagement.DatabaseManager.database.Insert(DBManagement.DatabaseBase.Tables.VertexStates, VertexStatus); 
} 
} 

if (collections.Restraints.Count > 0 && !LastStep) {
    foreach (Objects.Restraint Restraint in collections.Restraints.Collection.Values) { 
          Objects.RestraintState RestraintStatus = new Objects.RestraintState(); 
          RestraintStatus.CopyFrom(Restraint); 
          RestraintStatus.Set(AnalysisKey, Combination, Step); 
          DBManagement.DatabaseManager.database.Insert(DBManagement.DatabaseBase.Tables.RestraintStates, RestraintStatus); 
    } 
} 

if (collections.Solids.Count > 0 && !LastStep) { 
      foreach (Objects.Solid Solid in collections.Solids.Collection.Values) {
	          Objects.SolidState SolidStatus = new Objects.SolidState();
	          SolidStatus.CopyFrom(Solid);
	          SolidStatus.Set(AnalysisKey, Combination, Step);
	          DBManagement.DatabaseManager.database.Insert(DBManagement.DatabaseBase.Tables.SolidStates,SolidStatus);
         } 
} 

// Interfaces are processed in parallel. Each iteration computes its own force and moment
// resultants and stores them on its Status before the Status is copied. Inserts into the shared
// database are serialized by olock, so the order of rows among interfaces is not fixed.
if (collections.Interfaces.Count > 0) {
	           object olock = new object();
	           Parallel.ForEach(collections.Interfaces.Collection.Values, o =>             {
	               Objects.Interface CurrentInterface = o;
	               Vector3 Fint = new Vector3();
	               Vector3 Mint = new Vector3();
	               if (!LastStep) {
	                    CurrentInterface.CalcolaRisultanti(out Fint, out Mint);
	                    CurrentInterface.Status.Forces = Fint;
	                    CurrentInterface.Status.BendingMoments = Mint;
	                    Objects.InterfaceState InterfaceStatus = new Objects.InterfaceState();
	                    InterfaceStatus.CopyFrom(CurrentInterface.Status);
	                    InterfaceStatus.Set(AnalysisKey, Combination, Step);
	                    lock (olock) { DBManagement.DatabaseManager.database.Insert(DBManagement.DatabaseBase.Tables.InterfaceStates, InterfaceStatus); }
	               }
	               if (saveSpringStatus) {
	                    // Springs are first gathered in a list owned by this iteration, so the
	                    // lock is held only for the inserts and not while the records are built.
	                    List<Objects.ElementStates.SpringStateDBclass> listSprings = new List<Objects.ElementStates.SpringStateDBclass>();
	                    AddStateInterfaceSprings(AnalysisKey, Combination, Step, CurrentInterface, listSprings);
	                    // This reads the static lastStep, which equals LastStep here because it
	                    // was assigned at the top of this call.
	                    lock (olock) { foreach (var spring in listSprings) { DBManagement.DatabaseManager.database.Insert(lastStep ? DBManagement.DatabaseBase.Tables.SpringStateVertical : DBManagement.DatabaseBase.Tables.SpringStates, spring); } }
	               }
	           });
}

// Declared once outside the loop; each call to CalcolaRisultanti overwrites both through its out
// parameters.
Vector3 FintInterfMF = new Vector3();
Vector3 MintInterfMF = new Vector3();

// Interface MF elements are handled one at a time. Their springs are written on every call,
// whatever saveSpringStatus is, and are inserted directly by AddStateSpring.
if (collections.InterfacesMF.Count > 0) {
                foreach (Objects.InterfaceMF ifMF in collections.InterfacesMF.Collection.Values) {
	               if (!LastStep) {
	                     InterfaceMFOperations.CalcolaRisultanti(ifMF, out FintInterfMF, out MintInterfMF);
	                     ifMF.Status.Forces = FintInterfMF;
	                     ifMF.Status.BendingMoments = MintInterfMF;
	                     Objects.InterfaceStateMF InterfaceStatus = new Objects.InterfaceStateMF();
	                     // The state is copied from the element itself after its Status has
	                     // received the new resultants, whereas interfaces copy from their Status.
	                     InterfaceStatus.CopyFrom(ifMF);
	                     InterfaceStatus.Set(AnalysisKey, Combination, Step);
	                     DBManagement.DatabaseManager.database.Insert(DBManagement.DatabaseBase.Tables.InterfaceStatesMF, InterfaceStatus);
	                }
	                AddStateInterfaceMFSprings(AnalysisKey, Combination, Step, ifMF);
            }
}

if (collections.Truss.Count > 0) {
             foreach (Objects.Truss Truss in collections.Truss.Collection.Values) {
                    if (!LastStep) {
                          Objects.TrussState TrussStatus = new Objects.TrussState();
                          TrussStatus.CopyFrom(Truss);
                          TrussStatus.Set(AnalysisKey, Combination, Step);
                          DBManagement.DatabaseManager.database.Insert(DBManagement.DatabaseBase.Tables.TrussStates, TrussStatus);                 
                    }
                    if (saveSpringStatus)
                            AddStateTrussSpring(AnalysisKey, Combination, Step, Truss);

             } 
} 

// Frames have no spring records. The row inserted is a clone of Frame.Status cast to FrameState,
// then keyed by Set.
if (collections.Frames.Count>0) { 
	             foreach (Objects.Frame Frame in collections.Frames.Collection.Values) { 
	                    if (!LastStep) { 
	                          Objects.FrameState FrameStatus = new Objects.FrameState();
	                          FrameStatus = Frame.Status.Clone() as Objects.FrameState;
	                          FrameStatus.Set(AnalysisKey, Combination, Step);
	                          DBManagement.DatabaseManager.database.Insert(DBManagement.DatabaseBase.Tables.FrameStates,FrameStatus);
	                    }
	             } 
}

// The guard tests Frames.Count while the loop walks FrameSections, so section rows and section
// springs are written only when the model has at least one frame.
if (collections.Frames.Count>0) 
           { 
                 foreach (Objects.Section.FrameSection Frame in collections.FrameSections.Collection.Values) 
                {               
                        if (!LastStep)
                            { 
                                Objects.Section.FrameSectionState FrameStatus = new Objects.Section.FrameSectionState();
                                FrameStatus = Frame.Status.Clone() as Objects.Section.FrameSectionState;
                                FrameStatus.Set(AnalysisKey, Combination, Step);
                                DBManagement.DatabaseManager.database.Insert(DBManagement.DatabaseBase.Tables.FrameSectionStates, FrameStatus);
	                        }
	                        // Spring records for a section depend on its concrete type and are
	                        // skipped under the MistralTMD solver (see
	                        // AddStateFrameSectionSpring).
	                        if (saveSpringStatus==true)
                        {
	                        AddStateFrameSectionSpring(AnalysisKey, Combination, Step, Frame);
	                    } 
	             }
} 

// NodeC elements get a snapshot only on regular steps and have no spring records.
if (collections.NodeC.Count > 0 && !LastStep) { 
     foreach (Objects.ComputationalElements.NodeC NodeC in collections.NodeC.Collection.Values) {
           Objects.NodeCState NodeCState = new Objects.NodeCState();
           NodeCState.CopyFrom(NodeC);
           NodeCState.Set(AnalysisKey, Combination, Step);
           DBManagement.DatabaseManager.database.Insert(DBManagement.DatabaseBase.Tables.NodeCStates, NodeCState);
    } 
    } 
} 

         /// <summary>
         /// A quad carries a single spring, recorded with id 0 under the quad's key.
         /// </summary>
         static void AddStateQuadDiagSpring(int AnalysisKey, int Combination, int Step, Objects.Quad q) {
             AddStateSpring(AnalysisKey, Combination, Step, q.Spring, 0, q.Key, UtilityLibrary.Tipi.ElementTypeEnum.Quad);
         } 
         /// <summary>
         /// A truss also carries a single spring, recorded with id 0 under the truss's key.
         /// </summary>
         static void AddStateTrussSpring(int AnalysisKey, int Combination, int Step, Objects.Truss t) {
              AddStateSpring(AnalysisKey, Combination, Step, t.Spring, 0, t.Key, UtilityLibrary.Tipi.ElementTypeEnum.Truss);
         } 

         /// <summary>
         /// Writes nothing when the solver is MistralTMD. A fiber section records one spring per
         /// FiberX entry and a plastic section one per Springs entry, with the array index as id.
         /// Any other section type records nothing.
         /// </summary>
         static void AddStateFrameSectionSpring(int AnalysisKey, int Combination, int Step, Objects.Section.FrameSection t) 
	{
             if (Software.Solver == UtilityLibrary.Tipi.SolverEnum.MistralTMD)
             {
                 return;
             }
             if (t is Objects.Section.FiberFrameSection) {
                 Objects.Section.FiberFrameSection FiberSection = t as Objects.Section.FiberFrameSection;
                 int springCount = FiberSection.FiberX.Count;
                 for (int i = 0; i < springCount; ++i) {
                    AddStateSpring(AnalysisKey, Combination, Step, FiberSection.FiberX[i], i, t.Key, UtilityLibrary.Tipi.ElementTypeEnum.FiberFrameSection); 
                 } 
             } else if (t is Objects.Section.PlasticFrameSection) { 
                 Objects.Section.PlasticFrameSection RConcreteSection = t as Objects.Section.PlasticFrameSection;
                 int springCount = RConcreteSection.Springs.Length;
                 for (int i = 0; i < springCount; ++i) {
                    AddStateSpring(AnalysisKey, Combination, Step, RConcreteSection.Springs[i], i, t.Key, UtilityLibrary.Tipi.ElementTypeEnum.PlasticFrameSection); 
                 } 
             } 
         } 
         /// <summary>
         /// Collects the springs of up to four optional lists into listSprings, so the parallel
         /// caller can insert them under its lock. Null lists are skipped, and the id is the index
         /// within each list, so ids restart at 0 for every list of the same interface.
         /// </summary>
         static void AddStateInterfaceSprings(int AnalysisKey, int Combination, int Step, Objects.Interface I, List<Objects.ElementStates.SpringStateDBclass> listSprings)
	{
             if (I.Trasv_1 != null)
             { 
                 for (int i = 0; i < I.Trasv_1.Count; ++i)
                 {
                    Objects.Spring sp = I.Trasv_1[i];
                    AddStateSpring(AnalysisKey, Combination, Step, sp, i, I.Key, I.TypeElem, listSprings);
                 } 
             } 
             if (I.Trasv_2 != null)
             { 
                 for (int i = 0; i < I.Trasv_2.Count; ++i) {
                    Objects.Spring sp = I.Trasv_2[i];
                    AddStateSpring(AnalysisKey, Combination, Step, sp, i, I.Key, I.TypeElem, listSprings);
                 } 
             } 
             if (I.Slid != null)
             { 
                 for (int i = 0; i < I.Slid.Count; ++i) {
                    Objects.Spring sp = I.Slid[i];
                    AddStateSpring(AnalysisKey, Combination, Step, sp, i, I.Key, I.TypeElem, listSprings);
                } 
             } 
             if (I.SlidOutPlan != null)
             { 
                 for (int i = 0; i < I.SlidOutPlan.Count; ++i) {
                    Objects.Spring sp = I.SlidOutPlan[i];
                    AddStateSpring(AnalysisKey, Combination, Step, sp, i, I.Key, I.TypeElem, listSprings); 
                } 
             } 
         } 
         /// <summary>
         /// Same walk as the interface version over three optional lists, but with no list passed,
         /// so each record is inserted immediately. This is only safe from the sequential loop that
         /// calls it.
         /// </summary>
         static void AddStateInterfaceMFSprings(int AnalysisKey, int Combination, int Step, Objects.InterfaceMF I) {
             if (I.Trasv != null) { 
                 for (int i = 0; i < I.Trasv.Count; ++i) {
                    Objects.Spring sp = I.Trasv[i];
                    AddStateSpring(AnalysisKey, Combination, Step, sp, i, I.Key, I.TypeElem); 
                 } 
             } 
             if (I.Slid != null) {
                 for (int i = 0; i < I.Slid.Count; ++i) {
                    Objects.Spring sp = I.Slid[i];
                    AddStateSpring(AnalysisKey, Combination, Step, sp, i, I.Key, I.TypeElem); 
                 } 
             } 
             if (I.SlidOutPlan != null) {
                 for (int i = 0; i < I.SlidOutPlan.Count; ++i) {
                    Objects.Spring sp = I.SlidOutPlan[i];
                    AddStateSpring(AnalysisKey, Combination, Step, sp, i, I.Key, I.TypeElem); 
                 } 
             } 
         } 
         /// <summary>
         /// Builds one spring record: the analysis, combination and step come from Set, and the
         /// spring's values, id, parent key and parent type from SetFromSpring. When a list is
         /// given, the record is only added to it and the caller must insert it. Otherwise it is
         /// inserted at once into the table chosen by the static lastStep.
         /// </summary>
         static void AddStateSpring(int AnalysisKey, int Combination, int Step, Objects.Spring spring, int id, int parentKey, UtilityLibrary.Tipi.ElementTypeEnum parentType, List<Objects.ElementStates.SpringStateDBclass> listSprings = null)
	{ 
	         Objects.ElementStates.SpringStateDBclass SpringStatus = new Objects.ElementStates.SpringStateDBclass(); 
	         SpringStatus.Set(AnalysisKey, Combination, Step); 
	         SpringStatus.SetFromSpring(spring, id, parentKey, parentType); 
	         if (listSprings != null)
             {
	             listSprings.Add(SpringStatus); 
	         } 
	         else { 
	             DBManagement.DatabaseManager.database.Insert(lastStep ? DBManagement.DatabaseBase.Tables.SpringStateVertical : DBManagement.DatabaseBase.Tables.SpringStates, SpringStatus); 
	         } 
	} 


	/// <summary>
	/// Returns the model to its starting state before an analysis: the system displacement is
	/// zeroed, each element collection's status is reset, and U and V are cleared. Both U and V
	/// must be non-null. Elements within a collection are reset concurrently through PLINQ, so each
	/// SetInitial call must not touch state shared with other elements.
	/// </summary>
	internal static void SetInitial(ModelLibrary.Collections Collections, MatrixManager.LinearSystem LS, MatrixManager.Vector U, MatrixManager.Vector V) 
	{ 
	         LS.SetZeroDisplacement(); 
	         // GetAs converts each stored value to its concrete element type before its own
	         // Status.SetInitial receives it.
	         Collections.NodeC.Collection.Values.AsParallel().Select(c => c.GetAs<Objects.ComputationalElements.NodeC>()).ForAll(r => r.Status.SetInitial(r)); 
	         Collections.Quads.Collection.Values.AsParallel().Select(c => c.GetAs<Objects.Quad>()).ForAll(r => r.Status.SetInitial(r)); 
	         Collections.Fibers.Collection.Values.AsParallel().Select(c => c.GetAs<Objects.Fiber>()).ForAll(r => r.Status.SetInitial(r)); 
	         Collections.Vertices.Collection.Values.AsParallel().Select(c => c.GetAs<Objects.Vertex>()).ForAll(r => r.Status.SetInitial(r)); 
	         Collections.Solids.Collection.Values.AsParallel().Select(c => c.GetAs<Objects.Solid>()).ForAll(r => r.Status.SetInitial(r)); 
	         Collections.Restraints.Collection.Values.AsParallel().Select(c => c.GetAs<Objects.Restraint>()).ForAll(r => r.Status.SetInitial(r)); 
	         Collections.Truss.Collection.Values.AsParallel().Select(c => c.GetAs<Objects.Truss>()).ForAll(tr => tr.Status.SetInitial(tr)); 
             // Frames are reset through FrameOperations rather than through their Status.
             Collections.Frames.Collection.Values.AsParallel().Select(c => c.GetAs<Objects.Frame>()).ForAll(f => ModelManagement.ComputationalElementsOperations.FrameOperations.SetInitial(f));
             Collections.Interfaces.Collection.Values.AsParallel().Select(c => c.GetAs<Objects.Interface>()).ForAll(I => I.Status.SetInitial(I)); 
             Collections.Slabs.Collection.Values.AsParallel().Select(c => c.GetAs<Objects.ComputationalElements.Slab>()).ForAll(I => I.Status.SetInitial(I));
              

	         U.Zero(); 
	         V.Zero(); 
	} 
 
         /// <summary>
         /// Hands the linear system to the UpdateUElem method of every element in eleven
         /// collections, one after another on the calling thread. Empty collections simply do
         /// nothing.
         /// </summary>
         public static void UpdateUElem(ModelLibrary.Collections Collections, MatrixManager.LinearSystem LS)
		 { 
		         foreach (Objects.Quad Quad in Collections.Quads.Collection.Values) { 
		             Quad.UpdateUElem(LS); 
		         } 
		         foreach (Objects.Vertex Vertex in Collections.Vertices.Collection.Values) { 
		             Vertex.UpdateUElem(LS); 
		         } 
		         foreach (Objects.Solid Solid in Collections.Solids.Collection.Values) { 
		             Solid.UpdateUElem(LS); 
		         } 
		         foreach (Objects.Fiber Fiber in Collections.Fibers.Collection.Values) { 
		             Fiber.UpdateUElem(LS); 
		         } 
		         foreach (Objects.Interface Inter in Collections.Interfaces.Collection.Values) { 
		             Inter.UpdateUElem(LS); 
		         } 
		         foreach (Objects.Truss Truss in Collections.Truss.Collection.Values) { 
		             Truss.UpdateUElem(LS);
		         } 
		         foreach (Objects.Frame Frame in Collections.Frames.Collection.Values) { 
		             Frame.UpdateUElem(LS); 
		         } 
		         foreach (Objects.InterfaceMF Inter in Collections.InterfacesMF.Collection.Values) { 
		             Inter.UpdateUElem(LS); 
		         } 
		         foreach (Objects.ComputationalElements.Slab Slab in Collections.Slabs.Collection.Values) { 
		             Slab.UpdateUElem(LS); 
		         } 
		         foreach (Objects.Restraint Quad in Collections.Restraints.Collection.Values) { 
		             Quad.UpdateUElem(LS); 
		         } 
		         foreach (Objects.ComputationalElements.NodeC NodeC in Collections.NodeC.Collection.Values) { 
		             NodeC.UpdateUElem(LS); 
		         } 
         	} 
         /// <summary>
         /// Commits element state after a step. Quads receive the linear system, while interfaces
         /// and truss commit without it. Each frame commits itself first and then each of its
         /// sections in SectionKeys order, with the section's position i passed along. Interface MF
         /// elements commit through InterfaceMFOperations.
         /// </summary>
         public static void Commit(ModelLibrary.Collections Collections, MatrixManager.LinearSystem LS) 
         { 
             foreach (Objects.Quad Quad in Collections.Quads.Collection.Values) { 
                 Quad.Commit(LS); 
             } 
             foreach (Objects.Interface inter in Collections.Interfaces.Collection.Values) { 
                 inter.Commit();
             } 
             foreach (Objects.Truss Truss in Collections.Truss.Collection.Values) { 
                 Truss.Commit(); 
             } 
             foreach (Objects.Frame Frame in Collections.Frames.Collection.Values) { 
                 FrameOperations.Commit(Frame); 
                 for (int i = 0; i < Frame.SectionKeys.Count; i++) {
                    // Sections are looked up by key in FrameSections. If the stored object is not
                    // a FrameSection, the as cast gives null and that null is passed on.
                    Objects.Section.FrameSection SectionBase = Collections.FrameSections.Get(Frame.SectionKeys[i]) as Objects.Section.FrameSection; 
                    FrameOperations.Commit(Frame, SectionBase, i); 
                } 
            } 
            foreach (Objects.InterfaceMF IMF in Collections.InterfacesMF.Collection.Values) { 
                InterfaceMFOperations.Commit(IMF); 
            } 
        } 
        /// <summary>
        /// Adds up the mass of quads, vertices, solids, frames, truss and slabs. Solids, frames and
        /// truss need the whole model to compute theirs. An empty model returns 0. Example: two
        /// quads of 10 and one frame of 5 give 25.
        /// </summary>
        internal static double ComputeTotalMass(ModelLibrary.Collections Collection)
        { 
             double retV = 0; 
             foreach (Objects.Quad Quad in Collection.Quads.Collection.Values) { 
                 retV += Quad.GetMass(); 
             } 
             foreach (Objects.Vertex Vertex in Collection.Vertices.Collection.Values) { 
                 retV += Vertex.GetMass(); 
             } 
             foreach (Objects.Solid Solid in Collection.Solids.Collection.Values) { 
                 retV += SolidOperations.GetMass(Solid, Collection); 
             } 
             foreach (Objects.Frame Frame in Collection.Frames.Collection.Values) { 
                 retV += FrameOperations.GetMass(Frame, Collection); 
             } 
             foreach (Objects.Truss Truss in Collection.Truss.Collection.Values) { 
                 retV += TrussOperations.GetMass(Truss, Collection); 
             } 
             foreach (Objects.ComputationalElements.Slab Slab in Collection.Slabs.Collection.Values) { 
                 retV += Slab.GetMass(); 
             } 
             return retV; 
    } 
} 
} 
