/*
 * Builds the top-level partition of the model and drives its preparation for analysis. The
 * constructor assigns elements to partitions. PrepareModel must then number the degrees of
 * freedom, build the matrices and run symbolic factorization. After that, PrepareModelForAnalysis
 * restores or initialises element states, factors and solves the initial stiffness, and generates
 * the loads and damping frequencies for one analysis and combination. Solve runs the main linear
 * system before the child partitions, and InitStatusObjects gives the elements of each listed
 * collection fresh state objects in parallel.
 */
using EventLoggerAndDebug;
using MatrixManager;
using ModelLibrary.ComputationalElements;
using Objects;
using Objects.Analyses;
using Objects.ComputationalElements;
using Objects.ElementStates;
using Objects.Loads;
using ModelManagement.Load;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using Objects.Section;

namespace ModelLibrary
{
    public class MainPartition : Partition
    {
        public override bool IsMain => true;

        public MainPartition()
        {
            SetPartition();
        }

        #region Partition
        /// <summary>
        /// When the model's parent group is a template, all partition links are cleared and the
        /// template overload runs; elements it leaves with no partition then belong here, and those
        /// that are not NodeC are copied into this partition's own collections. Otherwise this
        /// partition shares the model's collections and owns every element.
        /// </summary>
        public void SetPartition()
        {
            // Caso di partizione di singolo template
            if (Model.GetIstance().Collections.Templates.ContainsKey(Model.GetIstance().ParentGroupKey) == true)
            {
                ComputationalElement[] Elements = Model.GetIstance().Collections.GetComputationalElements(ComputationalElementsFlags.All).ToArray();

                for (int i = 0; i < Elements.Length; i++)
                    Elements[i].partition = null;

                SetPartition(Model.GetIstance().ParentGroupKey);

                // Only elements still unassigned after the template overload are picked up here.
                Elements = Model.GetIstance().Collections.GetComputationalElements(ComputationalElementsFlags.All).Where(_e => _e.partition == null).ToArray();

                for (int i = 0; i < Elements.Length; i++)
                {
                    Elements[i].partition = this;
                    if (Elements[i] is NodeC == false)
                        collections.AddElementInCollection(Elements[i]);
                }
            }
            else
            {
                collections = Model.GetIstance().Collections;

                ComputationalElement[] Elements = Model.GetIstance().Collections.GetComputationalElements(ComputationalElementsFlags.All).ToArray();

                for (int i = 0; i < Elements.Length; i++)
                {
                    Elements[i].partition = this;
                }
            }
        }
        #endregion
        #region Prepare Models
        /// <summary>
        /// The order is required: interfaces and boundary sets come first, DOFs are numbered from 0
        /// with the total stored in the model's GDL, and the matrices are built only after
        /// numbering. A failed symbolic factorization is only logged, not thrown.
        /// </summary>
        public void PrepareModel(bool dynamic)
        {
            Model localModel = Model.GetIstance();

            AddInterfaces();

            SetBoundaryAndInnerElements();

            this.LogAnalysisEvent_RaiseEvent("Compute afference..");

            localModel.GDL = ComputeAff(0);

            ComputeAffPartition();

            ResetAff();

            SetAffElements();

            PrepareMatrices(dynamic);

            if (LS.SymbolicFactorization() == false)
                this.LogAnalysisEvent_RaiseEvent("Symbolic factorization failed! Check the model for lability");           
        }

        /// <summary>
        /// A negative InitialAnalysisKey means a fresh start. Otherwise the states of the earlier
        /// analysis are loaded from its last stored step, but only if that analysis ran to
        /// completion or stopped partway; for any other state a warning is logged and IsRestarted
        /// stays false.
        /// </summary>
        private void SetStatus(Analysis an, int Combination, out bool IsRestarted)
        {
            IsRestarted = false;
            Collections analysisCollections = Model.GetIstance().Collections;

            //il buffer non è solo per memorizzare lo stato iniziale di un'analisi, ma anche
            //per permetterte il calcolo incrementale di analisi che partono dalla fine di un'analisi precedente
            //QUINDI non ho solo il caso in cui l'analisi riparte da analisi termonata
            if (an.InitialAnalysisKey < 0)
                SetInitial();
            else
            {
                Analysis finalAn = analysisCollections.Analyses[an.InitialAnalysisKey];
                // Falls back to the first stored state when the combination is missing; for
                // example, a request for combination 2 with stored keys {1, 3} reads the first
                // entry enumerated.
                int finalC = finalAn.States.ContainsKey(Combination) == true ? Combination : finalAn.States.First().Key;

                if (finalAn.States[finalC].State == AnalysisStateEnum.ExecutedCompleted ||
                    finalAn.States[finalC].State == AnalysisStateEnum.ExecutedNotCompleted)
                {
                    DBModelManager.dbOutputManager.InitDynamicVectors(ref U, ref V);
                    DBModelManager.dbOutputManager.GetObjectStatus(an.InitialAnalysisKey, finalC, finalAn.States[finalC].Step,
                         ResponseTypeEnum.ElementState, false, true, false);
                    IsRestarted = true;
                }
                else
                    Logger.Log("Warning in ModelManager Analysis (" + finalAn.Name + " " + Combination.ToString() +
                               ") is not completed: unable to load response of computational elements", DebugLevel.Warning);
            }
        }

        /// <summary>
        /// Loads and damping are set only when the initial solve returns 0. Gravity loads are
        /// always applied on that path, even when a later damping check returns early.
        /// </summary>
        public void PrepareModelForAnalysis(Analysis An, int Combination)
        {
            bool IsRestarted;
            SetStatus(An, Combination, out IsRestarted);

            int Exit = PrepareK();

            if (IsRestarted == true)
                SetFextEqualToFint();

            if (Exit == 0)
            {
                Collections localCollections = Model.GetIstance().Collections;

                LogAnalysisEvent_RaiseEvent("Generate loads for this analysis");

                // A user-defined distribution needs the mass matrix and the vectors built by
                // PseudoVectorDynamic before multimodal pushover loads can be generated.
                if (An.TypeLoadDistribution == TypeOfLoadDistribution.UserDefinedloadDistribution)
                {
                    ComputeM();

                    PseudoVectorDynamic();

                    string Warn;
                    Vector Target;
                    
                    if(ModelLoadOperations.GenerateLoadsForPushOverMultiModalAnalysis(
                        localCollections, An, Combination, LS.M, LS.Ex, LS.Ey, LS.Ez, out Target, out Warn) == true)
                        LogAnalysisEvent_RaiseEvent("Warning: " + Warn);

                    // Ptarget is kept unchanged when no target is produced.
                    if (Target != null) Ptarget = Target;
                }
                else
                {
                    ModelLoadOperations.GenerateLoadsForPushOverAnalysis(localCollections, An, Combination, true);

                    LogAnalysisEvent_RaiseEvent("Setting load vector for this analysis");

                    AssembleLoad();
                }
                SetGravityLoads(An, Combination);

                if (An.AnalysisTypeEnum == TypeAnalysisEnum.MultiModal)
                {
                    if (An.DampingMode == true)
                    {
                        Analysis anF = localCollections.Analyses[An.Damping_ModalAnalysisKey];

                        // The damping source is read from state key 1; if it did not complete, the
                        // frequencies are left unset and the method returns.
                        if (localCollections.Analyses[An.Damping_ModalAnalysisKey].States[1].State != AnalysisStateEnum.ExecutedCompleted)
                        {
                            string Is = "Unable to set damping frequencies from the analysis named " + localCollections.Analyses[An.Damping_ModalAnalysisKey].Name +
                                        " because it is not executed and completed";
                            LogAnalysisEvent_RaiseEvent("Warning: " + Is);
                            return;
                        }

                        // The stored step count is taken as the highest mode available, so each
                        // requested mode number must not exceed it.
                        int s = localCollections.Analyses[An.Damping_ModalAnalysisKey].States[1].Step;

                        if (An.DampingCriterion == DampingCriterionEnum.IfaFa)
                        {
                            ModalValues MV1;
                            if (An.Damping_ModalAnalysis_Mode1 <= s)
                            {
                                DBModelManager.dbOutputManager.GetModalValues(anF.Key, An.Damping_ModalAnalysis_Mode1, out MV1);

                                An.FirstFrequency = Convert.ToSingle(MV1.Fn);
                            }
                            else
                            {
                                string Is = "Unable to set damping frequencies from the analysis named " +
                                            localCollections.Analyses[An.Damping_ModalAnalysisKey].Name +
                                            " because it has not results about the modes ";
                                Is = Is + An.Damping_ModalAnalysis_Mode1.ToString() + "^";
                                LogAnalysisEvent_RaiseEvent("Warning: " + Is);
                                return;
                            }
                        }
                        else if (An.DampingCriterion == DampingCriterionEnum.FirstAndSecond)
                        {
                            ModalValues MV1, MV2;
                            if (An.Damping_ModalAnalysis_Mode1 <= s && An.Damping_ModalAnalysis_Mode2 <= s)
                            {
                                DBModelManager.dbOutputManager.GetModalValues(anF.Key, An.Damping_ModalAnalysis_Mode1, out MV1);
                                DBModelManager.dbOutputManager.GetModalValues(anF.Key, An.Damping_ModalAnalysis_Mode2, out MV2);

                                An.FirstFrequency = Convert.ToSingle(MV1.Fn);
                                An.SecondFrequency = Convert.ToSingle(MV2.Fn);
                            }
                            else
                            {
                                string Is = "Unable to set damping frequencies from the analysis named " +
                                            localCollections.Analyses[An.Damping_ModalAnalysisKey].Name +
                                            " because it has not results about the modes ";
                                Is = Is + An.Damping_ModalAnalysis_Mode1.ToString() + "^ and " +
                                     An.Damping_ModalAnalysis_Mode2.ToString() + "^";
                                LogAnalysisEvent_RaiseEvent("Warning: " + Is);
                                return;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Stiffness is computed with alfa 0 and factored, and the solver's exit code is returned;
        /// callers treat 0 as success.
        /// </summary>
        protected int PrepareK()
        {
            this.ComputeK(0);

            LS.symbolicFactorization();
            LS.numericFactorization();

            return LS.Solve();
        }

        #endregion

        #region Support
        /// <summary>
        /// FrameSections hold BaseObject values rather than ComputationalElement, so they go
        /// through the local Do2 instead of ut, whose type is restricted to computational elements.
        /// </summary>
        internal static void InitStatusObjects(Collections Collections)
        {
            void Do2(Dictionary<int, BaseObject> elements, Action<BaseObject> action)
            {
                if (elements.Count == 0) return;

                DateTime Start = DateTime.Now;

                Parallel.ForEach(elements.Values, e =>
                {
                    action(e);
                });
            }

            ut(Collections.Quads.Collection, element => {
                ((Quad)element).Status = new QuadState((Quad)element);
                element.F = new Vector(element.GetDimAffTot());
            });


            ut(Collections.Vertices.Collection, element => {
                ((Vertex)element).Status = new VertexState();
            });

            ut(Collections.Solids.Collection, element => {
                ((Solid)element).Status = new SolidState();
            });

            ut(Collections.Fibers.Collection, element => {
                ((Fiber)element).Status = new FiberState();
            });

            ut(Collections.Truss.Collection, element => {
                ((Truss)element).Status = new TrussState((Truss)element);
                element.F = new Vector(element.GetDimAffTot());
            });

            ut(Collections.Frames.Collection, element => {
                Frame frame = (Frame)element;

                frame.Status = new FrameState(frame, true);
                // Pn has one entry more than the number of sections.
                frame.Pn = new double[frame.NSections + 1];
                frame.InitDiscontinuityParameters();
                element.F = new Vector(element.GetDimAffTot());
            });

            ut(Collections.Slabs.Collection, element => {
                ((Slab)element).Status = new SlabState();
                element.F = new Vector(element.GetDimAffTot());
            });

            ut(Collections.Restraints.Collection, element => {
                ((Restraint)element).Status = new RestraintState();
                element.F = new Vector(element.GetDimAffTot());
            });

            ut(Collections.Interfaces.Collection, element => {
                var rigiLink = element.GetAs<Interface>();
                rigiLink.Status= new InterfaceState(rigiLink,true);
                element.F = new Vector(element.GetDimAffTot());
            });

            ut(Collections.InterfacesMF.Collection, element => {
                var rigiLink = element.GetAs<InterfaceMF>();
                rigiLink.Status = new InterfaceStateMF(rigiLink, false);
                element.F = new Vector(element.GetDimAffTot());
            });

            Do2(Collections.FrameSections.Collection, element => {
                ((FrameSection)element).Status = new FrameSectionState();
            });
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// Child partitions are solved in sequence, and only after the main system returns 0.
        /// </summary>
        public override void Solve()
        {
            int exit = LS.Solve();

            if (exit != 0) return;

            foreach (ChildPartition partition in ChildPartitions)
            {
                partition.Solve();
            }
        }

        /// <summary>
        /// Runs the action on every value in parallel with no guaranteed order; an empty dictionary
        /// returns at once.
        /// </summary>
        internal static void ut<T>(Dictionary<int, T> elements, Action<ComputationalElement> action)
        where T : ComputationalElement
        {
            if (elements.Count == 0) return;

            DateTime Start = DateTime.Now;

            Parallel.ForEach(elements.Values, e =>
            {
                action(e);
            });
        }
        #endregion
    }
}
