/*
 * Base for the static load-stepping integrators. A factory builds the variant named by the
 * analysis, and shared routines apply a load increment, rebuild the tangent stiffness and roll the
 * state back to the last commit. Subclasses override domainChanged, NewStep and Commit, whose
 * defaults do nothing or return false, and call ApplyLoadDomain after each load-factor change. The
 * displacement vectors U and U_commited, the multipliers and State are inherited from
 * IncrementalIntegrator.
 */
using System;
using Objects.Analyses;
using MatrixManager;
using Objects;
using ModelLibrary;
using UtilityLibrary;
using System.Threading.Tasks;

namespace SolverRuntime.Integrator
{
    class StaticIntegrator : IncrementalIntegrator
    {
        // Creates the StaticIntegrator for the integration method of the analysis.
        internal static StaticIntegrator NewStaticIntegrator(Objects.Analyses.Analysis an,int Combination)
        {
        
            StaticIntegrator sint=null;
            // Unknown methods fall back to LoadControl, and the analysis and combination are
            // stored in State for every variant.
            switch (an.IntegrationMethod)
            {
                case UtilityLibrary.Tipi.IntegratorEnum.LoadControl:
                    sint = new LoadControl();
                    break;
                case UtilityLibrary.Tipi.IntegratorEnum.ArcLength:
                    sint = new ArcLength();
                    break;
                case UtilityLibrary.Tipi.IntegratorEnum.ArcLengthBS:
                    sint = new ArcLength1();
                    break;
                default:
                    sint = new LoadControl();
                    break;
            }
          

            sint.State.Analysis = an;
            sint.State.Combination = Combination;

            return sint;
        }



        internal virtual void domainChanged(Program p, Collections Collections, int size)
        {
        }

        /// <summary>
        /// Adds IncrMult times Ptarget to every Fext entry and accumulates the total in Mult.
        /// Example: Mult 0.6 and IncrMult 0.1 leave Mult at 0.7, with Fext raised by a tenth of
        /// Ptarget. Ptarget must be at least as long as Fext.
        /// </summary>
        internal void ApplyLoadDomain(Program p, Collections Collections, double IncrMult)
        {

            this.IncrMult = IncrMult;
            Mult += IncrMult;

            // Each index is written by one iteration only, so the parallel and serial loops give
            // the same result.
            if (DefaultValues.RunAsParallel(ModelManager.Fext.Count))
            {
                Parallel.For(0, ModelManager.Fext.Count, (i) =>
                {
                    ModelManager.Fext[i] += ModelManager.Ptarget[i] * IncrMult;
                });
            }
            else
            {
                for (int i = 0; i < ModelManager.Fext.Count; i++)
                {
                    ModelManager.Fext[i] += ModelManager.Ptarget[i] * IncrMult;

                }
            }




            // Aggiunto per il calcolo del profilo plastico per elementi SDBH - 15/04/2020
            foreach (Frame f in Collections.Frames.Collection.Values)
            {
                // SDBH frames also receive their element loads at section level, given both the
                // total multiplier and the increment.
                if (f.BeamTheory == UtilityLibrary.Tipi.TypeBeamEnum.SDBH)
                {
                    ModelManagement.ComputationalElementsOperations.FrameSDBHOperations.ApplyElementLoadToSection(Collections, f, Mult, IncrMult);
                }
            }

        }

        internal virtual void NewStep(Program p, Collections Collections, LinearSystem LS, Analysis an,int combination, int step, int idDof)
        {
        }

        /// <summary>
        /// A failed assembly with nonzero alfa is retried once with alfa set to 0, and the ref
        /// argument tells the caller which value was used. Example: alfa 0.3 fails, the retry uses
        /// 0, and alfa returns as 0.
        /// </summary>
        internal override void UpdateK(Program p, Collections Collections, ref double alfa,bool computeC = false)
        {
            p.IndexFactK = ModelManager.AssembleKtang(p, Collections, alfa);
            if (p.IndexFactK != 0)
            {
                if (alfa != 0)
                {
                    alfa = 0;
                    p.IndexFactK = ModelManager.AssembleKtang(p, Collections, alfa);
                }
            }
        }

        /// <summary>
        /// The default never reports termination.
        /// </summary>
        internal virtual bool Commit(Collections Collections, Analysis an, double disp, int idDofMaxDispl,ref bool HasDomainChanged)
        {
            return false;
        }





        internal void revertToLastCommit(Collections Collections, LinearSystem LS)
        {

            // The difference is taken before U is overwritten, and LS is given this back-increment
            // before the element calls below receive it.
            Vector v = U_commited - U;
            U.CopyFrom(U_commited);
            LS.SetX(v);

            // richiamo i commit di tutti gli elementi
            foreach (Quad q in Collections.Quads.Collection.Values)
            {
                q.revertToLastCommit(LS);
            }

            foreach (Interface iface in Collections.Interfaces.Collection.Values)
            {
                iface.revertToLastCommit(LS);
            }

            foreach (Truss t in Collections.Truss.Collection.Values)
            {
                t.revertToLastCommit(LS);
            }

            foreach (Vertex vert in Collections.Vertices.Collection.Values)
            {
                vert.revertToLastCommit(LS);
            }

            foreach (Restraint r in Collections.Restraints.Collection.Values)
            {
                r.revertToLastCommit(LS);
            }
        }

        internal virtual double GetTime()
        { return 0; }

    }
}
