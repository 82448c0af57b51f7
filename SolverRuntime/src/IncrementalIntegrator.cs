/*
 * Base integrator state and hooks. Step counters and load multipliers live in State and are
 * reached through forwarding properties, while U, V and U_commited are shared with derived
 * integrators. UpdatePtarget rebuilds target, stiffness-related and P-delta loads when the
 * analysis settings require it and reports whether anything was reassembled. The virtual members
 * return zero or do nothing unless overridden.
 */
using System.Collections.Generic;
using MatrixManager;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement;
using ModelManagement.Load;
using Objects;
using Objects.Analyses;
using UtilityLibrary;
using Tipi = UtilityLibrary.Tipi;

namespace SolverRuntime
{
    namespace Integrator
    {
        internal class IncrementalIntegrator
        {
            /// <summary>
            /// Single backing store for IncrMult, Mult, Step and Iteration; the properties below
            /// read and write it directly.
            /// </summary>
            public IntegratorState State = new IntegratorState();

            internal List<string> Error = new List<string>();
            internal Vector U_commited, U, V;

            internal double IncrMult
            {
                get { return State.IncrMult; }
                set { State.IncrMult = value; }
            }
            internal double Mult
            {
                get { return State.Mult; }
                set { State.Mult = value; }
            }
            internal int Step
            {
                get { return State.Step; }
                set { State.Step = value; }
            }
            internal int Iteration
            {
                get { return State.Iteration; }
                set { State.Iteration = value; }
            }

            /// <summary>
            /// The default Update applies nothing and reports success with 0.
            /// </summary>
            internal virtual int Update(Collections Collections, Program p, Analysis an)
            {
                
                return 0;
            }
            /// <summary>
            /// Adds alfa·IncrMult times the target load to the external load; for example Ptarget =
            /// 10, IncrMult = 0.5 and alfa = 2 add 10.
            /// </summary>
            internal void SumFext(double alfa)
            {
                for (int i = 0; i < ModelManager.Fext.Count; ++i)
                    ModelManager.Fext[i] += ModelManager.Ptarget[i] * IncrMult * alfa;
            }
            internal bool UpdatePtarget(Program p, Collections Collections, Analysis an, int Combination, int iteraration)
            {
                bool modified_ptarget = false;
                bool modified_stiff = false;
                bool modified_add_viscous = false;

                // load_dependent recomputes P-delta loads only on iteration 0, stiff_dependent on
                // every call, and Korig never.
                switch (an.PdeltaEffect)
                {
                    case Tipi.PdeltaEffectEnum.load_dependent:
                        if (iteraration == 0) modified_add_viscous = true;
                        break;
                    case Tipi.PdeltaEffectEnum.stiff_dependent:
                        modified_add_viscous = true;
                        break;
                    case Tipi.PdeltaEffectEnum.Korig:
                        break;
                }

                if (an.AnalysisTypeEnum == Tipi.TypeAnalysisEnum.StaticNonLinear)
                {
                    // In nonlinear static runs, any distribution other than Secant forces load
                    // reassembly. A nonzero count from CountFrameGDB, plus
                    // CountMaterialKeyPositive restraints under force control, also regenerates
                    // the push-over loads.
                    if (an.TypeLoadDistribution != Tipi.TypeOfLoadDistribution.Secant)
                        modified_stiff = true;

                    int controlLoads = Collections.Frames.CountFrameGDB();

                    if (an.ForceControl)
                        controlLoads += Collections.Restraints.CountMaterialKeyPositive();

                    if (controlLoads != 0)
                    {
                        modified_ptarget = true;
                        modified_stiff = true;
                    }

                    if (modified_ptarget)
                        ModelLoadOperations.GenerateLoadsForPushOverAnalysis(Collections, an, Combination, false);
                    
                    if(modified_stiff)
                        ModelManager.AssembleLoad(p, Collections);
                }

                if (modified_add_viscous)
                    ModelLoadOperations.ComputePDeltaLoads(an, Combination, Collections);

                if (modified_add_viscous)
                    ModelManager.AssemblePdeltaLoad(p, Collections);


                // In nonlinear dynamic runs each quad receives moments from the cross product of
                // ug with a vertical force −(mass·A + C·V), both read at the quad's Aff[2] DOF,
                // and each term is dropped unless its ModelManager switch is on.
                if (an.AnalysisTypeEnum == Tipi.TypeAnalysisEnum.DynamicNonLinear && modified_add_viscous)
                {
                    TransientIntegrator ti = this as TransientIntegrator;
                    Vector CV = p.LS.C.MultiplyVector(V);

                    //for quad
                    foreach (Quad quad in Collections.Quads.Collection.Values)
                    {
                        Vector3 ug = quad.DisplacementsCurrent(1.0f, new Vector3[] { quad.G }, true)[0] -
                            quad.DisplacementsCurrent(1.0f, new Vector3[] { quad.G }, true)[0];

                        float cvz = ModelManager.Add_C_v ? (float)CV[quad.Aff[2].Gdl[0]] : 0.0f;
                        float maz = ModelManager.Add_M_a ? (float)ti.A[quad.Aff[2].Gdl[0]] : 0.0f;

                        float mass_quad = (float)quad.GetMass();

                        Vector3 fi = new Vector3(0, 0, -(mass_quad * maz + cvz));
                        Vector3 mi = Vector3.Cross(ug, fi);

                        quad.Pq[3] += mi.X;
                        quad.Pq[4] += mi.Y;
                        quad.Pq[5] += mi.Z;

                        for (int i = 3; i < 6; i++)
                        {
                            double mi_ic = i == 3 ? mi.X : (i == 4 ? mi.Y : mi.Z);
                            // Read_Gdl values are 1-based, hence the −1 when indexing the global
                            // Pq.
                            for (int j = 0; j < quad.Aff[i].N; j++)
                                ModelManager.Pq[quad.Aff[i].Read_Gdl(j) - 1] += mi_ic * quad.Aff[i].Read_Alfa(j);
                        }
                    }

                    // Fext receives only the growth in the cumulative Pq since the previous call,
                    // and Pq_prev is then brought level with Pq.
                    for (int i = 0; i < p.LS.N; i++)
                    {
                        ModelManager.Fext[i] += ModelManager.Pq[i] - ModelManager.Pq_prev[i];
                    }
                    ModelManager.Pq_prev.CopyFrom(ModelManager.Pq);   
                }


                // True when loads were reassembled or P-delta loads recomputed;
                // RiksWempner.NewStep uses it to rebuild its reference load.
                return modified_stiff || modified_add_viscous;
            }

            //more general than formIteration
            internal virtual void formUnbalance(Program p, Collections Collections, Analysis an)
            {
                // Delegates residual assembly to ModelManager; the transient integrators extend it
                // with damping terms.
                ModelManager.formUnbalance(Collections, p.LS, an);
            }

            internal virtual void UpdateK(Program p, Collections Collections, ref double alfa, bool ComputeC = false)
            {

            }


            internal virtual void PrintToFile(int step, int iteration)
            {
                
            }

            /// <summary>
            /// Energy queries default to 0 for integrators that do not track energy.
            /// </summary>
            internal virtual double GetEt(Program p, Analysis an)
            {
                return 0;
            }
            internal virtual double GetEi(Program p)
            {
               
                return  0;
            }
            internal virtual double GetEvd(Program p)
            {
                return 0;
            }
        }
    }

}
