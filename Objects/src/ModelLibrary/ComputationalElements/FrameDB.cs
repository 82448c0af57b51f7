/*
 * Implements a frame finite element in two modes. Without interface springs (NI == 0), its
 * stiffness comes from integrating section stiffnesses along the member. With interface springs
 * (NI > 0), it uses a segmented beam model whose internal nodal DOFs are removed by static
 * condensation. ComputeK fills Status.K and, in the interface case, also the K12/K22 sub-blocks
 * and K22Inv; UpdateDomain and UpdateUElem then use the solver result to advance Status.U, the
 * internal DOF arrays, the section deformations, displacements and rotations, and the resisting
 * forces Status.F. All methods share state through this element's Status and through the sections
 * and interfaces looked up by key in Model.GetIstance().Collections. In the interface path
 * ComputeK has to run before any increment recovery, because ComputedU_int and the force update
 * read K22Inv and the condensed K.
 */
using Objects;
using Objects.Analyses;
using Objects.Section;
using System;
using System.Collections.Generic;
using System.Linq;

using EventLoggerAndDebug;
using MatrixManager;

namespace ModelLibrary.ComputationalElements
{
    /// <summary>
    /// Frame element with 12 end DOFs in Status.U and Status.dU. In the interface case the
    /// condensed 18×18 K has the interface DOFs in rows and columns 0..5 and the frame end DOFs in
    /// 6..17, which is how UpdateDomain reads it.
    /// </summary>
    public class FrameDB : Objects.Frame
    {

        #region ASTATICCO
        /// <summary>
        /// esegue gli incrementi di tutte le variabili, aggiorna la struttura dei dati finale e inserisce questi valori negli opportuni dizionari. Nota bene: le liste degli oggetti utilizzati devono essere aggiornate: chiamare prima Analysis.SetAnalysStep(colType, state). Chiamare (nell'ordine) FrameOperations.Incr(MatrixManager.LinearSystem LS) e li contenuto degli spostamenti, delle forze interne e del sistema LS verranno sommati nelle opportune variabili state.
        /// </summary>
        public override void UpdateDomain(MatrixManager.LinearSystem LS, IntegratorState state)
        {

            // f is an alias of this. Collections is fetched once from the model singleton and
            // serves every section and interface lookup below.
            FrameDB f = this;
            Collections Collections = Model.GetIstance().Collections;
            // Compute_du fills Status.dU from the solved system. Every later step in this method
            // reads dU, so this call comes first, and the 12 end DOF totals in U are advanced by
            // it immediately afterwards.
            Status.Compute_du(f, LS);
            int k;
            for (int i = 0; i < 12; i++)
                Status.U[i] += Status.dU[i];

            // With interfaces, each listed interface's element increment dUElem (length DimAffTot)
            // is passed to ComputedU_int, which recovers the increments of the condensed internal
            // DOFs. UpdateU_int then adds them to the totals. The section loop below needs these
            // dU_int values for the segment-averaged increments.
            if (NI > 0)
            {

                foreach (int IKey in InterfaceKeys)
                {
                    // A key absent from InterfacesMF is logged at error level and skipped, so the
                    // update carries on with the remaining keys instead of throwing.
                    if (Collections.InterfacesMF.Collection.ContainsKey(IKey))
                    {

                        InterfaceMF ItfcMF = Collections.InterfacesMF.Get(IKey).GetAs<InterfaceMF>();
                        double[] dUElem = new double[ItfcMF.DimAffTot];

                        ItfcMF.Compute_dUElem(LS, ref dUElem);
                        f.ComputedU_int(dUElem);
                        f.UpdateU_int();
                    }
                    else
                        Logger.Log("Error in FrameOperations.Incr(): chiave InterfacesMF non trovata, interfKey=" + IKey, DebugLevel.Error);
                }
            }
            // Fiber sections copy their current force vector into ForcesLast. This is done for all
            // sections in a separate loop, before any section's updateDomain runs in the next
            // loop.
            for (k = 0; k < NSections; k++)
            {
                if (Collections.FrameSections.Get(SectionKeys[k]) is FiberFrameSection sec) sec.Status.ForcesLast = sec.Status.Forces.Clone() as double[];
            }

            int j;
            double temp;
            double temp_rot;
            // For each section, the four generalised deformation increments are B·dU plus
            // ComputeBq, a term scaled by the step multiplier state.IncrMult. The increment is
            // added to the total Deformations and, for the first three components only, to
            // CumulatedStepDeformations.
            for (k = 0; k < NSections; k++) //Sezioni frame
            {
                FrameSection s = Collections.FrameSections.Get(SectionKeys[k]) as FrameSection;


                for (int i = 0; i < 4; i++)
                {
                    // Reset before summing, because DeltaDeformations still holds the previous
                    // increment.
                    s.Status.DeltaDeformations[i] = 0;
                    for (j = 0; j < 12; j++)
                        s.Status.DeltaDeformations[i] += s.ReadB(i, j) * Status.dU[j];
                    s.Status.DeltaDeformations[i] += ComputeBq(i, s, state.IncrMult);
                    s.Status.Deformations[i] += s.Status.DeltaDeformations[i];
                }

                s.Status.CumulatedStepDeformations[0] += s.Status.DeltaDeformations[0];
                s.Status.CumulatedStepDeformations[1] += s.Status.DeltaDeformations[1];
                s.Status.CumulatedStepDeformations[2] += s.Status.DeltaDeformations[2];

                // Section displacements and rotations advance by increments. With interfaces they
                // come from segment-averaged DOF increments. Otherwise they come from the shape
                // functions N and Nrot applied to dU, plus the ComputeNq and ComputeNq_rot terms.
                if (NI > 0)
                    ComputeDisplacemntAndRotation_FrameInteract(s, k);
               
                else
                {
                        for (int i = 0; i < 3; i++)
                        {
                            temp = 0.0;
                            temp_rot = 0.0;
                        for (j = 0; j < 12; j++) {
                                temp += s.ReadN(i, j) * Status.dU[j];
                                temp_rot += s.ReadNrot(i, j) * Status.dU[j];
                        }

                        temp += ComputeNq(i, s, state.IncrMult);
                        temp_rot += ComputeNq_rot(i, s, state.IncrMult);
                        s.Status.DisplacementsSx[i] += temp;
                        s.Status.RotationsSx[i] += temp_rot;

                        // Without interfaces the left and right values of a section are the same,
                        // so the Dx arrays are copies of the Sx arrays.
                        s.Status.DisplacementsDx[i] = s.Status.DisplacementsSx[i];
                        s.Status.RotationsDx[i] = s.Status.RotationsSx[i];
                    }
                         
                }

                // The section updates its own state only after its deformations, displacements and
                // rotations for this increment are in place.
                s.updateDomain(f);
            }

            // Resisting forces are updated incrementally and never reset here. With interfaces,
            // F[j] for end DOF j gains row j+6 of the condensed K times [dUElem(0..5), dU(0..11)]:
            // columns 0..5 are interface DOFs and 6..17 frame end DOFs. Each listed interface adds
            // its own contribution.
            if (f.NI > 0)
            {
                foreach (int ikey in InterfaceKeys)
                {
                    if (Collections.InterfacesMF.Collection.ContainsKey(ikey))
                    {
                        InterfaceMF ItfcMF = Collections.InterfacesMF.Get(ikey).GetAs<InterfaceMF>();
                        double[] dUElem = new double[ItfcMF.DimAffTot];

                        ItfcMF.Compute_dUElem(LS, ref dUElem);

                        for (j = 0; j < 12; j++)
                        {
                            for (int i = 0; i < 6; i++)
                                Status.F[j] += Status.K.Read(j + 6, i) * dUElem[i];

                            for (int i = 0; i < 12; i++)
                            {
                                Status.F[j] += Status.K.Read(j + 6, i + 6) * Status.dU[i];
                            }
                        }
                    }
                    else
                        Logger.Log("Error in FrameOperations.Incr(): chiave InterfacesMF non trovata, interfKey=" + ikey, DebugLevel.Error);
                }
            }

            else
            {
                FrameSection s1 = Collections.FrameSections.Get(SectionKeys.First()) as FrameSection;
                double pow = Math.Pow(L, 3);
                double EIy0 = s1.GetEIy0();
                double EIz0 = s1.GetEIz0();
                double kappa1Y0 = pow / EIy0;
                double kappa1Z0 = pow / EIz0;

                // Without interfaces, F gains the sum over sections of Bᵀ·ΔForces·Length, so each
                // section's length is its integration weight. For example, two sections of length
                // 0.5 each add half of their Bᵀ·ΔForces.
                for (k = 0; k < NSections; k++) //Sezioni frame
                {
                    FrameSection s2 = Collections.FrameSections.Get(SectionKeys[k]) as FrameSection;

                    for (int i = 0; i < 12; i++)
                    {
                        for (int l = 0; l < 4; l++)
                        {
                            Status.F[i] += s2.ReadB(l, i) * s2.Status.DeltaForces[l] * s2.Length;
                        }
                    }
                }





            }
        }
        /// <summary>
        /// Computes total, not incremental, displacements and rotations of a section from the 12
        /// totals in U through N and Nrot, overwriting only the left values. Unlike the free-frame
        /// branch of UpdateDomain, no load terms are added and the Dx arrays are not written.
        /// </summary>
        public void ComputeDisplacemntAndRotation(FrameSection s)
        {
            double temp;
            double temp_rot;
            for (int i = 0; i < 3; i++) {
                temp = 0.0;
                temp_rot = 0.0;
                for (int j = 0; j < 12; j++) 
                {
                    temp += s.ReadN(i, j) * Status.U[j];
                    temp_rot += s.ReadNrot(i, j) * Status.U[j];
                }

                    s.Status.DisplacementsSx[i] = temp;
                    s.Status.RotationsSx[i] = temp_rot;
            }

        }

        /// <summary>
        /// ComputeDisplacemntAndRotation_FrameInteract
        /// </summary>
        public void ComputeDisplacemntAndRotation_FrameInteract(FrameSection sec, int indexSec)
        {
            // gdlsegmant receives the segment's four bending DOF codes. Codes below 4 are element
            // end DOFs; codes of 4 or more are internal DOF index + 4, which is how
            // ComputeAverageSegmentDisp decodes them.
            int[] gdlsegmant = new int[4];
            Computegdlsegmant(ref gdlsegmant, indexSec, NSections);

            // One OPT per component. OPT 4 and 5 give the plane-0 and plane-1 translations
            // (displacement components 1 and 2). OPT 0 and 1 give the matching rotations (rotation
            // components 2 and 1). OPT 2 gives the axial displacement (component 0) and OPT 3 the
            // torsional rotation (component 0).
            sec.Status.DisplacementsSx[1] += ComputeAverageSegmentDisp(indexSec, gdlsegmant, 4);
            sec.Status.RotationsSx[2] += ComputeAverageSegmentDisp(indexSec, gdlsegmant, 0);
            sec.Status.DisplacementsSx[2] += ComputeAverageSegmentDisp(indexSec, gdlsegmant, 5);
            sec.Status.RotationsSx[1] += ComputeAverageSegmentDisp(indexSec, gdlsegmant, 1);
            sec.Status.DisplacementsSx[0] += ComputeAverageSegmentDisp(indexSec, gdlsegmant, 2);
            sec.Status.RotationsSx[0] += ComputeAverageSegmentDisp(indexSec, gdlsegmant, 3);

            return;
        }
        #endregion




        /// <summary>
        /// Chooses by interface count. A frame without interfaces integrates section stiffness and
        /// passes alfa to its sections; otherwise the interface model is built and alfa is not
        /// used.
        /// </summary>
        public override void ComputeK(double alfa)
        {
            Collections Collections = Model.GetIstance().Collections;
            if (NI == 0) ComputeKFrameFree(Collections, alfa);
            else ComputeKFrameInteraction(Collections);
        }


        #region Compute_K_FRAME_FREE
        /// <summary>
        /// metodo che ritorna la matrice di rigidezza dell'elemento finito.
        /// </summary>
        private int ComputeKFrameFree(Collections Collections, double alfa)
        {
            // K is zeroed because the loop below only adds into it.
            Status.K.SetZero();
            UpdateBetaStar();

            List<int> SectionKeys = this.SectionKeys;
            // For m ≤ j, K(m,j) is the sum over sections of Length·Bᵀ·Ks·B, with Ks the 4×4
            // section stiffness from s.ComputeK(alfa). Only the upper triangle is written, so the
            // strictly lower part of K stays zero. ComputeShapeFunctions(s) runs before any ReadB
            // on that section.
            for (int k = 0; k < NSections; k++)
            {
                FrameSection s = Collections.FrameSections.Get(SectionKeys[k]) as FrameSection;
                s.ComputeK(alfa);
                ComputeShapeFunctions(s);

                for (int m = 0; m < 12; m++)
                    for (int j = m; j < 12; j++) //Parto da m per costruire solo la parte triangolare superiore, la diagonale e' sicuramente contutta (mii>0.0)
                    {
                        for (int p = 0; p < 4; p++)
                            for (int q = 0; q < 4; q++)
                            {
                                double value = s.Length * s.ReadB(p, m) * s.K.Read(p, q) * s.ReadB(q, j);
                                Status.K.Set(m, j, Status.K.Read(m, j) + value);
                            }
                    }

            }

            // Always returns 0, and ComputeK ignores the result.
            return 0;
        }
        #endregion

        #region Compute_K_FRAME_INTERACTION
        /// <summary>
        /// metodo che ritorna la matrice di rigidezza dell'elemento finito SE E' PRESENTE UNA INTERFACCIA.(verranno costruite anche le sotto matrici di rigidezza associate alle interfacce).
        /// </summary>
        public void ComputeKFrameInteraction(Collections Collections)
        {
            FrameDB f = this;
            // Returns with K untouched if there is no interface key or the first key is not
            // registered. Every helper below also takes only the first interface key, so one
            // interface defines the matrices.
            if (f.InterfaceKeys.Count == 0) return;
            int InterfaceKey = f.InterfaceKeys.First();
            int k;

            if (!Collections.InterfacesMF.Collection.ContainsKey(InterfaceKey)) return;
            // index and k are 0, so the interface DOF block occupies rows and columns 0..5 of K.
            int index = 0;

            // The sub-matrices are cleared first because several helpers below accumulate with
            // Read plus value.
            f.SetZeroMatricies();
            k = 0;

            // computazione degli elementi iniziali
            ComputeKFlessInt(index);
            // ComputeKFlessInt has already written K rows 0..2 and K12_I. The axial, torsional and
            // bending helpers fill the frame end terms and the K12/K22 blocks.
            // ComputeKSpringInterface must follow the torsional helper because it copies K22_tors
            // into K22_p2. ComputeKSlidIntAssFrame must follow the axial helper, which zeroes
            // K12_ass before it writes row 2.
            ComputeKAssFrameInteraction();
            ComputeKTorsFrameInteraction();
            ComputeKFlessFrameInteraction();

            ComputeKSpringInterface();

            ComputeKSlidOutPlanIntFlessFrame(k);
            ComputeKSlidIntAssFrame(k);

            // Condensation runs last because it reads every block filled above.
            StaticCondensation(index);
        }


        private void StaticCondensation(int index)
        {
            // dim22 counts the internal DOFs: 2(n−1) for each bending plane, n−1 axial and n−1
            // torsional, with n = NSections. For example, 5 sections give 24.
            int dim22 = 6 * (NSections - 1);

            AssembleK22();
            // The product below reads K22Inv as the inverse of the K22 that AssembleK22 writes
            // into it, so InverseNew sits between the two.
            InverseNew();

            // Schur complement on the upper triangle of the 18×18 element block: K(j,k) −= Σ
            // K12(j,L)·K22⁻¹(L,p)·K12(k,p). That is 171 entries, each a dim22² sum; for 5 sections
            // each sum has 576 terms.
            for (int j = 0; j < 18; j++)
                for (int k = j; k < 18; k++)
                {

                    double som = 0.0;
                    for (int L = 0; L < dim22; L++)
                        for (int p = 0; p < dim22; p++)
                            som += ReadK12(j, L) * Status.K22Inv.Read(L, p) * ReadK12(k, p);
                    Status.K.Set(j, k, Status.K.Read(j, k) - som);

                }
        }  //static - condensation di K22

        private void ComputeKAssFrameInteraction()
        {
            Collections Collections = Model.GetIstance().Collections;
            FrameDB f = this;
            InterfaceMF inter = Collections.InterfacesMF.Get(f.InterfaceKeys.First()).GetAs<InterfaceMF>();

            double l;
            double l1;

            // Both axial blocks are cleared here, so anything written to them earlier is lost. Row
            // 2 of K12_ass is written afterwards by ComputeKSlidIntAssFrame.
            f.Status.K12_ass.SetZero();
            f.Status.K22_ass.SetZero();

            // End segments are half as long as interior ones: l = 0.5·L/(n−1) and l1 = L/(n−1).
            // For example, L = 4 and NSections = 5 give l = 0.5 and l1 = 1, and 2·0.5 + 3·1 = 4.
            l = 0.5 * f.L / (f.NSections - 1);
            l1 = f.L / (f.NSections - 1);

            // Both s1 and s2 are the first section here and in every branch below, so EA is
            // treated as constant along the frame.
            FrameSection s1 = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
            FrameSection s2 = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;

            // The two frame end axial DOFs sit at 6·NI + 8 and 6·NI + 9 (14 and 15 for one
            // interface), each with end-segment stiffness EA/l. K12_ass couples end 0 with
            // internal node 0, and end 1 with the last internal node n−2.
            f.Status.K.Set(6 * f.NI + 8 + 0, 6 * f.NI + 8 + 0, s1.GetEA() / l);
            f.Status.K.Set(6 * f.NI + 8 + 1, 6 * f.NI + 8 + 1, s1.GetEA() / l);

            f.Status.K12_ass.Set(0, 0, -s1.GetEA() / l);
            f.Status.K12_ass.Set(1, f.NSections - 2, -s2.GetEA() / l);

            // K22_ass is tridiagonal. The first and last rows join a half-length end segment and
            // an interior segment (EA/l + EA/l1). Interior rows join two interior segments
            // (2·EA/l1), with −EA/l1 to each neighbour.
            for (int i = 0; i < f.NSections - 1; i++)
            {
                if (i == 0)
                {
                    s1 = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
                    s2 = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;

                    f.Status.K22_ass.Set(0, 0, s1.GetEA() / l + s2.GetEA() / l1);
                    f.Status.K22_ass.Set(0, 1, -s2.GetEA() / l1);

                }
                else if (i == f.NSections - 2)
                {
                    s1 = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
                    s2 = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;

                    f.Status.K22_ass.Set(i, i, s1.GetEA() / l + s2.GetEA() / l1);
                    f.Status.K22_ass.Set(i, i - 1, -s2.GetEA() / l1);
                }
                else
                {
                    f.Status.K22_ass.Set(i, i, s1.GetEA() / l1 + s2.GetEA() / l1);
                    f.Status.K22_ass.Set(i, i - 1, -s1.GetEA() / l1);
                    f.Status.K22_ass.Set(i, i + 1, -s2.GetEA() / l1);
                }
            }

            // Spring i adds its sliding tangent stiffness to internal axial node i, so springs map
            // one-to-one onto internal nodes and Nspring may not exceed n−1.
            for (int i = 0; i < inter.Nspring; i++)
            {
                f.Status.K22_ass.Set(i, i, f.Status.K22_ass.Read(i, i) + inter.Slid[i].K_tang);
            }

            return;
        } //ass
        /// <summary>
        /// Mirrors the axial assembly with GJt in place of EA: end torsional DOFs at 6·NI + 10 and
        /// 6·NI + 11, K12_tors couplings, and a tridiagonal K22_tors. No spring terms are added
        /// here; ComputeKSpringInterface copies K22_tors into the torsion part of K22_p2 and adds
        /// them there.
        /// </summary>
        private void ComputeKTorsFrameInteraction()
        {
            Collections Collections = Model.GetIstance().Collections;
            FrameDB f = this;

            int i;

            InterfaceMF inter = Collections.InterfacesMF.Get(f.InterfaceKeys.First()).GetAs<InterfaceMF>();

            double l;
            double l1;

            f.Status.K12_tors.SetZero();
            f.Status.K22_tors.SetZero();

            l = 0.5 * f.L / (f.NSections - 1);
            l1 = f.L / (f.NSections - 1);

            FrameSection s1 = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
            FrameSection s2 = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;

            f.Status.K.Set(6 * f.NI + 8 + 2, 6 * f.NI + 8 + 2, s1.GetGJt() / l);
            f.Status.K.Set(6 * f.NI + 8 + 2 + 1, 6 * f.NI + 8 + 2 + 1, s1.GetGJt() / l);

            f.Status.K12_tors.Set(0, 0, -s1.GetGJt() / l);
            f.Status.K12_tors.Set(1, f.NSections - 2, -s2.GetGJt() / l);

            for (i = 0; i < f.NSections - 1; i++)
            {
                if (i == 0)
                {
                    s1 = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
                    s2 = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;

                    f.Status.K22_tors.Set(0, 0, s1.GetGJt() / l + s2.GetGJt() / l1);
                    f.Status.K22_tors.Set(0, 1, -s2.GetGJt() / l1);
                }
                else if (i == f.NSections - 2)
                {
                    s1 = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
                    s2 = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;

                    f.Status.K22_tors.Set(i, i, s1.GetGJt() / l + s2.GetGJt() / l1);
                    f.Status.K22_tors.Set(i, i - 1, -s2.GetGJt() / l1);
                }
                else
                {
                    f.Status.K22_tors.Set(i, i, s1.GetGJt() / l1 + s2.GetGJt() / l1);
                    f.Status.K22_tors.Set(i, i - 1, -s1.GetGJt() / l1);
                    f.Status.K22_tors.Set(i, i + 1, -s2.GetGJt() / l1);
                }
            }
            return;
        } //tors

        /// <summary>
        /// Each of the NSections segments is a 4-DOF beam in each bending plane, with its length
        /// from GetLSegment and the section's current EI for that plane. A can be reused because
        /// ComputeflessSegment rewrites the same upper-triangle entries on every call.
        /// </summary>
        private void ComputeKFlessFrameInteraction()
        {
            Collections Collections = Model.GetIstance().Collections;

            FrameDB f = this;
            InterfaceMF inter = Collections.InterfacesMF.Get(f.InterfaceKeys.First()).GetAs<InterfaceMF>();

            double L;
            double EI;

            MatrixBase A = new MatrixBase(true, 4, 4);

            for (int i = 0; i < f.NSections; i++)
            {
                FrameSection s = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;

                for (int piano = 0; piano < 2; piano++)//ciclo orizzontale sui due piani di flessione
                {
                    L = f.GetLSegment(i);
                    EI = s.GetEICurrentPlan(piano);

                    f.ComputeflessSegment(ref A, EI, L, piano);
                    f.AssembleflessSegment(ref A, piano, i);
                }
            }
        }

        /// <summary>
        /// Adds the interface springs to the internal blocks. K22_p2 holds the plane-0 bending DOFs
        /// (translation 2i, rotation 2i+1) followed by the torsional DOFs from 2·Nspring onward,
        /// which is why torsion indices carry that offset.
        /// </summary>
        private void ComputeKSpringInterface()
        {
            Collections Collections = Model.GetIstance().Collections;

            FrameDB f = this;
            InterfaceMF inter = Collections.InterfacesMF.Get(f.InterfaceKeys.First()).GetAs<InterfaceMF>();

            double H = inter.H;
            double k11 = 0.0;
            double k12 = 0.0;
            double k22 = 0.0;

            // For spring i, the transverse springs of all rows j, with tangent k and eccentricity
            // e = EccSpring(j,i), give k11 = Σk, k12 = −Σk·e and k22 = Σk·e². For example, two
            // rows with k = 10 and e = ±0.1 give 20, 0 and 0.2. These go on the translation
            // diagonal, the translation–torsion coupling and the torsion diagonal.
            for (int i = 0; i < inter.Nspring; i++)
            {
                k11 = 0.0;
                k12 = 0.0;
                k22 = 0.0;

                for (int j = 0; j < inter.Nrow; j++)
                {
                    k11 += inter.Trasv[inter.idx(j,i)].K_tang;
                    k12 -= inter.Trasv[inter.idx(j, i)].K_tang * inter.EccSpring(j, i);
                    k22 += inter.Trasv[inter.idx(j, i)].K_tang * inter.EccSpring(j, i) * inter.EccSpring(j, i);
                }
                f.Status.K22_p2.Set(2 * i + 0, 2 * i + 0, f.Status.K22_p2.Read(2 * i + 0, 2 * i + 0) + k11);
                f.Status.K22_p2.Set(2 * i + 0, 2 * inter.Nspring + i, f.Status.K22_p2.Read(2 * i + 0, 2 * inter.Nspring + i) + k12);
                f.Status.K22_p2.Set(2 * inter.Nspring + i, 2 * inter.Nspring + i, f.Status.K22_p2.Read(2 * inter.Nspring + i, 2 * inter.Nspring + i) + k22);
            }

            // Only the upper triangle (j ≥ i) of K22_tors is added into the torsion part.
            for (int i = 0; i < inter.Nspring; i++)
            {
                for (int j = i; j < inter.Nspring; j++)
                {
                    f.Status.K22_p2.Set(2 * inter.Nspring + (i), 2 * inter.Nspring + (j), f.Status.K22_p2.Read(2 * inter.Nspring + (i),
                    2 * inter.Nspring + j) + f.Status.K22_tors.Read(i, j));
                }
            }

            // Out-of-plane sliding with lever arm H adds k·H² to the torsion diagonal. In-plane
            // sliding adds k·H² to plane-0 rotation 1+2i, and out-of-plane sliding adds k to
            // plane-1 translation 2i in K22_p3.
            for (int i = 0; i < inter.Nspring; i++)
            {
                f.Status.K22_p2.Set(2 * inter.Nspring + i, 2 * inter.Nspring + i, f.Status.K22_p2.Read(2 * inter.Nspring + i,
                    2 * inter.Nspring + i) + inter.SlidOutPlan[i].K_tang * H * H);
            }

            for (int i = 0; i < inter.Nspring; i++)
            {
                f.Status.K22_p2.Set(1 + 2 * i, 1 + 2 * i, f.Status.K22_p2.Read(1 + 2 * i, 1 + 2 * i) + inter.Slid[i].K_tang * H * H);
            }

            for (int i = 0; i < inter.Nspring; i++)
            {
                f.Status.K22_p3.Set(2 * i, 2 * i, f.Status.K22_p3.Read(2 * i, 2 * i) + inter.SlidOutPlan[i].K_tang);
            }

            // These coupling columns are placed by AssembleK22. K22_SlidOpTor (−k·H) links plane-1
            // translations to torsion, and K22_SlidFless12 (k·H) links the internal axial DOFs to
            // the plane-0 rotations.
            for (int i = 0; i < inter.Nspring; i++)
            {
                f.Status.K22_SlidOpTor.Set(i, 0, -inter.SlidOutPlan[i].K_tang * H);
                f.Status.K22_SlidFless12.Set(i, 0, inter.Slid[i].K_tang * H);
            }

            for (int i = 0; i < inter.Nspring; i++)
            {
                // K12_SlidOpTor rows 0 and 1 carry k·H weighted by Getdj/Length and Getdi/Length;
                // REadK12 reads them for interface DOFs 4 and 5 as row i − 4.
                f.Status.K12_SlidOpTor.Set(0, i, inter.SlidOutPlan[i].K_tang * H * inter.Getdj(0, i) / inter.Length);
                f.Status.K12_SlidOpTor.Set(1, i, inter.SlidOutPlan[i].K_tang * H * inter.Getdi(0, i) / inter.Length);
            }

            for (int i = 0; i < inter.Nspring; i++)
            {
                // K12_SlidFless12 couples interface DOF 3 with the plane-0 rotations, as −k·H at
                // row 1+2i.
                f.Status.K12_SlidFless12.Set(1 + 2 * i, 0, -inter.Slid[i].K_tang * H);
            }

            return;
        }

        /// <summary>
        /// With weights a = Getdj(0,i)/Length and b = Getdi(0,i)/Length, out-of-plane sliding
        /// stiffness k gives Σk·a², Σk·a·b and Σk·b² on interface DOFs 4 and 5 through UpdateKOP.
        /// It also writes −k·a and −k·b into rows 4 and 5 of K12_p3 at plane-1 translation column
        /// 2i. Only distance row 0 is used.
        /// </summary>
        private void ComputeKSlidOutPlanIntFlessFrame(int index)
        {
            Collections Collections = Model.GetIstance().Collections;
            FrameDB f = this;
            InterfaceMF inter = Collections.InterfacesMF.Get(f.InterfaceKeys.First()).GetAs<InterfaceMF>();

            double k;
            double k11 = 0;
            double k12 = 0;
            double k22 = 0;

            k11 = 0;
            k22 = 0;
            k12 = 0;

            for (int i = 0; i < inter.Nspring; i++)
            {
                k11 += inter.SlidOutPlan[i].K_tang * (inter.Getdj(0, i) / inter.Length) * (inter.Getdj(0, i) / inter.Length);
                k22 += inter.SlidOutPlan[i].K_tang * (inter.Getdi(0, i) / inter.Length) * (inter.Getdi(0, i) / inter.Length);
                k12 += inter.SlidOutPlan[i].K_tang * (inter.Getdj(0, i) / inter.Length) * (inter.Getdi(0, i) / inter.Length);
            }

            f.UpdateKOP(4, 4, index, k11);
            f.UpdateKOP(4, 5, index, k12);
            f.UpdateKOP(5, 5, index, k22);

            for (int j = 0; j < 2; j++)
            {
                for (int i = 0; i < inter.Nspring; i++)
                {
                    k = 0.0;
                    if (j == 0)
                    {
                        k -= inter.SlidOutPlan[i].K_tang * (inter.Getdj(0, i) / inter.Length);
                    }
                    else if (j == 1) k -= inter.SlidOutPlan[i].K_tang * (inter.Getdi(0, i) / inter.Length);

                    f.Status.K12_p3.Set(4 + j, 2 * i, k);
                }
            }

            return;
        }   //K (12, 22) OPortate in K4x4
        /// <summary>
        /// Sets, rather than adds, interface DOF 3 of K to the sum of the sliding tangents. It
        /// writes −k_i into row 2 of K12_ass for each spring, coupling that DOF to internal axial
        /// node i. It relies on ComputeKAssFrameInteraction having already cleared and filled
        /// K12_ass.
        /// </summary>
        private void ComputeKSlidIntAssFrame(int index)
        {
            Collections Collections = Model.GetIstance().Collections;

            FrameDB f = this;
            InterfaceMF inter = Collections.InterfacesMF.Get(f.InterfaceKeys.First()).GetAs<InterfaceMF>();

            double k = 0;

            k = 0;

            for (int i = 0; i < inter.Nspring; i++)
            {
                k += inter.Slid[i].K_tang;
            }

            f.Status.K.Set(6 * index + 3, 6 * index + 3, k);

            for (int i = 0; i < inter.Nspring; i++)
            {
                f.Status.K12_ass.Set(2, i, -inter.Slid[i].K_tang);
            }

            return;
        }
        /// <summary>
        /// Builds the 3×3 interface block from the transverse springs of all rows, with a =
        /// Getdj/Length, b = Getdi/Length and e = EccSpring. The terms are Σk·a², Σk·a·b, −Σk·a·e,
        /// Σk·b², −Σk·b·e and Σk·e², set into the upper triangle at 6·index. For example, one
        /// spring with k = 100, a = b = 0.5 and e = 0.2 gives 25, 25, −10, 25, −10 and 4.
        /// </summary>
        private void ComputeKFlessInt(int index)
        {
            FrameDB f = this;
            InterfaceMF inter = Model.GetIstance().Collections.InterfacesMF.Get(f.InterfaceKeys.First()).GetAs<InterfaceMF>();

            double k11 = 0;
            double k12 = 0;
            double k13 = 0;
            double k22 = 0;
            double k23 = 0;
            double k33 = 0;

            for (int j = 0; j < inter.Nrow; j++)
            {
                for (int i = 0; i < inter.Nspring; i++)
                {
                    k11 += inter.Trasv[inter.idx(j, i)].K_tang * (inter.Getdj(j, i) / inter.Length) * (inter.Getdj(j, i) / inter.Length);
                    k12 += inter.Trasv[inter.idx(j, i)].K_tang * (inter.Getdj(j, i) / inter.Length) * (inter.Getdi(j, i) / inter.Length);
                    k13 -= inter.Trasv[inter.idx(j, i)].K_tang * (inter.Getdj(j, i) / inter.Length) * inter.EccSpring(j, i);
                    k22 += inter.Trasv[inter.idx(j, i)].K_tang * (inter.Getdi(j, i) / inter.Length) * (inter.Getdi(j, i) / inter.Length);
                    k23 -= inter.Trasv[inter.idx(j, i)].K_tang * (inter.Getdi(j, i) / inter.Length) * inter.EccSpring(j, i);
                    k33 += inter.Trasv[inter.idx(j, i)].K_tang * inter.EccSpring(j, i) * inter.EccSpring(j, i);

                }
            }

            f.Status.K.Set(6 * index + 0, 6 * index + 0, k11);
            f.Status.K.Set(6 * index + 0, 6 * index + 1, k12);
            f.Status.K.Set(6 * index + 0, 6 * index + 2, k13);
            f.Status.K.Set(6 * index + 1, 6 * index + 1, k22);
            f.Status.K.Set(6 * index + 1, 6 * index + 2, k23);
            f.Status.K.Set(6 * index + 2, 6 * index + 2, k33);



            // The loop covers three rows, piano = 0, 1, 2: one row of K12_I per interface DOF. For
            // each spring, column 2i couples to the plane-0 translation (−Σk·a, −Σk·b, +Σk·e).
            // Column 2·Nspring + i couples to the torsion DOF (Σk·a·e, Σk·b·e, −Σk·e²).
            for (int piano = 0; piano < 3; piano++) //cilo 'orizzontale'  su i due piani
            {
                for (int i = 0; i < inter.Nspring; i++)
                {
                    double k = 0.0;

                    for (int j = 0; j < inter.Nrow; j++)
                    {
                        if (piano == 0)
                        {
                            k -= inter.Trasv[inter.idx(j, i)].K_tang * inter.Getdj(j, i) / inter.Length;

                        }
                        else if (piano == 1)
                            k -= inter.Trasv[inter.idx(j, i)].K_tang * inter.Getdi(j, i) / inter.Length;
                        else if (piano == 2)
                            k += inter.Trasv[inter.idx(j, i)].K_tang * inter.EccSpring(j, i);

                    }

                    f.Status.K12_I.Set(piano, 2 * i, k);
                    k = 0.0;

                    for (int j = 0; j < inter.Nrow; j++)
                    {
                        if (piano == 0)
                        {
                            k += inter.Trasv[inter.idx(j, i)].K_tang * inter.Getdj(j, i) / inter.Length * inter.EccSpring(j, i);
                        }
                        else if (piano == 1)
                        {
                            k += inter.Trasv[inter.idx(j, i)].K_tang * inter.Getdi(j, i) / inter.Length * inter.EccSpring(j, i);
                        }
                        else if (piano == 2)
                        {
                            k -= inter.Trasv[inter.idx(j, i)].K_tang * inter.EccSpring(j, i) * inter.EccSpring(j, i);
                        }
                    }

                    f.Status.K12_I.Set(piano, 2 * inter.Nspring + i, k);
                }
            }

            return;
        }
        #endregion

        #region InteractFrame_Support
        /// <summary>
        /// Reads entry (i, j) of the 18 × 6(n−1) coupling matrix K12 from the sub-block that stores
        /// it, and returns 0 for pairs held in no block. Rows 0..5 are interface DOFs and 6..17
        /// frame end DOFs; columns follow the AssembleK22 layout. Only the frame passed in is read.
        /// </summary>
        public double REadK12(ref Frame f, int i, int j)
        {
            // With n = 5, dim22Pezzo is 4: columns 0..7 are plane-0 bending, 8..15 plane-1
            // bending, 16..19 axial and 20..23 torsion. For example, i = 2 and j = 21 return
            // K12_I(2, 9), the torsion column 2·Nspring + 1 when Nspring = 4.
            int dim22Pezzo = f.NSections - 1;
            double val = 0.0;
            if (i < 3) //PIANO 0
            {
                if (j < 2 * dim22Pezzo)
                    return f.Status.K12_I.Read(i, j);

                else if (j >= 5 * dim22Pezzo)
                    return f.Status.K12_I.Read(i, j - 3 * dim22Pezzo);
            }
            else if (i == 3) //CURVATURA
            {
                if (j < 2 * dim22Pezzo)
                    return f.Status.K12_SlidFless12.Read(j, 0);
                else if (j >= 4 * dim22Pezzo && j < 5 * dim22Pezzo)
                    return f.Status.K12_ass.Read(2, j - 4 * dim22Pezzo);
            }
            else if (i < 6) //PIANO1
            {
                if (j >= 2 * dim22Pezzo && j < 2 * 2 * dim22Pezzo)
                    return f.Status.K12_p3.Read(i, j - 2 * dim22Pezzo);
                else if (j >= 2 * 2 * dim22Pezzo + dim22Pezzo)
                    return f.Status.K12_SlidOpTor.Read(i - 4, j - (2 * 2 * dim22Pezzo + dim22Pezzo));
            }
            else if (i < 10) //TRASLAMENTO
            {
                // Rows 6..9 are plane-0 end DOFs (K12_p2). Rows 10..13 are plane-1 end DOFs
                // (K12_p3 rows 0..3, while K12_p3 rows 4 and 5 belong to interface DOFs 4 and 5).
                // Rows 14..15 are axial and 16..17 torsion, matching K indices from 6·NI + 8
                // onward for one interface.
                if (j < 2 * dim22Pezzo)
                    return f.Status.K12_p2.Read(i - 6, j);
            }
            else if (i < 14)  //PIANO1 DX
            {
                if (j >= 2 * dim22Pezzo && j < 2 * 2 * dim22Pezzo)
                    return f.Status.K12_p3.Read(i - 10, j - 2 * dim22Pezzo);
            }
            else if (i < 16)    //AssialeTorsione
            {
                if (j >= 4 * dim22Pezzo && j < 5 * dim22Pezzo)
                    return f.Status.K12_ass.Read(i - 14, j - 4 * dim22Pezzo);
            }
            else if (i < 18)
            {
                if (j >= 5 * dim22Pezzo && j < 6 * dim22Pezzo)
                    return f.Status.K12_tors.Read(i - 16, j - 5 * dim22Pezzo);
            }

            return val;
        }

        /// <summary>
        /// Recovers the internal DOF increments from the condensed system as dU_int =
        /// −K22⁻¹·K12ᵀ·[dUI(0..5); dU(0..11)], where the first six entries of dUI are the interface
        /// DOFs. It needs K22Inv from StaticCondensation and Status.dU from Compute_du.
        /// </summary>
        public void ComputedU_int(double[] dUI)
        {
            FrameDB f = this;
            double som;
            int dim22Pezzo = f.NSections - 1;
            for (int i = 0; i < 2 * (f.NSections - 1); i++)
            {
                f.Status.dU_int_fless12[i] = 0;
                f.Status.dU_int_fless13[i] = 0;
            }
            for (int i = 0; i < f.NSections - 1; i++)
            {
                f.Status.dU_int_ass[i] = 0;
                f.Status.dU_int_tors[i] = 0;
            }

            // The triple loop costs dim22·dim22·18 products; for 5 sections that is 24·24·18 =
            // 10368.
            for (int j = 0; j < 6 * dim22Pezzo; j++)
            {
                som = 0;
                for (int k = 0; k < 6 * dim22Pezzo; k++)
                {
                    for (int i = 0; i < 18; i++)
                    {
                        if (i < 6) som -= f.Status.K22Inv.Read(j, k) * f.ReadK12(i, k) * dUI[i];
                        else som -= f.Status.K22Inv.Read(j, k) * f.ReadK12(i, k) * f.Status.dU[i - 6];
                    }
                }

                // Scatter by range: below 2(n−1) goes to plane-0 bending, below 4(n−1) to plane-1,
                // below 5(n−1) to axial, and the rest to torsion. Every j lands in exactly one
                // array.
                if (j < 2 * dim22Pezzo) f.Status.dU_int_fless12[j] = som;
                else if (j < 4 * dim22Pezzo) f.Status.dU_int_fless13[j - 2 * dim22Pezzo] = som;
                else if (j < 5 * dim22Pezzo) f.Status.dU_int_ass[j - 4 * dim22Pezzo] = som;
                else f.Status.dU_int_tors[j - 5 * dim22Pezzo] = som;
            }
        }


        /// <summary>
        /// Internal displacement response to nF internal forces: dU_int(j) = Σ K22⁻¹(j,
        /// idx[i])·Fint[i], where idx gives each force's K22 position. The four dU_int arrays are
        /// overwritten, not accumulated.
        /// </summary>
        public void ComputedU_intFromFint(double[] Fint, int[] idx, int nF)
        {
            FrameDB f = this;
            double som;
            int dim22Pezzo = f.NSections - 1;

            for (int j = 0; j < 6 * dim22Pezzo; j++)
            {
                som = 0;

                for (int i = 0; i < nF; i++)
                {
                    som += f.Status.K22Inv.Read(j, idx[i]) * Fint[i];
                }

                if (j < 2 * dim22Pezzo) f.Status.dU_int_fless12[j] = som;
                else if (j < 4 * dim22Pezzo) f.Status.dU_int_fless13[j - 2 * dim22Pezzo] = som;
                else if (j < 5 * dim22Pezzo) f.Status.dU_int_ass[j - 4 * dim22Pezzo] = som;
                else f.Status.dU_int_tors[j - 5 * dim22Pezzo] = som;
            }
        }


        /// <summary>
        /// Adds the stored internal increments to the totals: two DOFs per internal node for each
        /// bending plane, plus one axial and one torsional. A second call without recomputing
        /// dU_int adds the same increment again.
        /// </summary>
        public void UpdateU_int()
        {
            FrameDB f = this;
            int dim22Pezzo = f.NSections - 1;

            for (int i = 0; i < 2 * (f.NSections - 1); i++)
            {
                f.Status.U_int_fless12[i] += f.Status.dU_int_fless12[i];
                f.Status.U_int_fless13[i] += f.Status.dU_int_fless13[i];
            }
            for (int i = 0; i < f.NSections - 1; i++)
            {
                f.Status.U_int_ass[i] += f.Status.dU_int_ass[i];
                f.Status.U_int_tors[i] += f.Status.dU_int_tors[i];
            }
        }


        /// <summary>
        /// Adds val into K at row colIndex and column 6·index + 3; the name colIndex holds the row
        /// argument of Set. i = 2 hits the diagonal of interface DOF 3, and i = 0 or 1 hits the
        /// axial end rows 6·NI + 8 or 6·NI + 9. Any other i uses row 0.
        /// </summary>
        private void UpdateKSlid(int i, int index, double val)//i: the piano. 0,1 rispettivamente 0 o 1  segnato sugli apponti piani==piano-1; temp:valore da aggiornare OK
        {
            FrameDB f = this;
            int RowIndex = index * 6 + 3;
            int colIndex = 0;
            if (i == 2) colIndex = index * 6 + 3;
            else if (i == 0) colIndex = f.NI * 6 + 8;
            else if (i == 1) colIndex = f.NI * 6 + 8 + 1;

            f.Status.K.Set(colIndex, RowIndex, f.Status.K.Read(colIndex, RowIndex) + val);
        }

        /// <summary>
        /// Builds the 6(n−1) square K22 inside K22Inv, resized and zeroed first. Diagonal blocks,
        /// in order: plane-0 bending from K22_p2, plane-1 from K22_p3, axial from K22_ass, and
        /// torsion from the lower-right part of K22_p2.
        /// </summary>
        public void AssembleK22() //abbiamo nomalizzato con il numero di gdl
        {
            FrameDB f = this;
            int i, j;
            int dim22Pezzo = f.NSections - 1;

            f.Status.K22Inv.SetZero(6 * dim22Pezzo, 6 * dim22Pezzo);

            for (i = 0; i < 2 * dim22Pezzo; i++) for (j = 0; j < 2 * dim22Pezzo; j++) f.Status.K22Inv.SetReal(i, j, f.Status.K22_p2.Read(i, j));
            for (i = 0; i < 2 * dim22Pezzo; i++) for (j = 0; j < 2 * dim22Pezzo; j++) f.Status.K22Inv.SetReal(2 * dim22Pezzo + i, 2 * dim22Pezzo + j, f.Status.K22_p3.Read(i, j));
            for (i = 0; i < dim22Pezzo; i++) for (j = 0; j < dim22Pezzo; j++) f.Status.K22Inv.SetReal(4 * dim22Pezzo + i, 4 * dim22Pezzo + j, f.Status.K22_ass.Read(i, j));
            for (i = 0; i < dim22Pezzo; i++) for (j = 0; j < dim22Pezzo; j++) f.Status.K22Inv.SetReal(5 * dim22Pezzo + i, 5 * dim22Pezzo + j, f.Status.K22_p2.Read(2 * dim22Pezzo + i, 2 * dim22Pezzo + j));
            // Off-diagonal couplings are written at both mirror positions. Plane-0 bending couples
            // to torsion through the upper-right part of K22_p2. SlidOpTor links plane-1
            // translation 2(n−1)+2i to torsion 5(n−1)+i. SlidFless12 links axial 4(n−1)+i to
            // plane-0 rotation 2i+1.
            for (i = 0; i < 2 * dim22Pezzo; i++) for (j = 0; j < dim22Pezzo; j++) { f.Status.K22Inv.SetReal(i, 5 * dim22Pezzo + j, f.Status.K22_p2.Read(i, 2 * dim22Pezzo + j)); f.Status.K22Inv.SetReal(5 * dim22Pezzo + j, i, f.Status.K22_p2.Read(i, 2 * dim22Pezzo + j)); }
            for (i = 0; i < dim22Pezzo; i++) { int row = 2 * dim22Pezzo + 2 * i, col = 5 * dim22Pezzo + i; f.Status.K22Inv.SetReal(row, col, f.Status.K22_SlidOpTor.Read(i, 0)); f.Status.K22Inv.SetReal(col, row, f.Status.K22_SlidOpTor.Read(i, 0)); }
            for (i = 0; i < dim22Pezzo; i++) { int row = 4 * dim22Pezzo + i, col = 2 * i + 1; f.Status.K22Inv.SetReal(row, col, f.Status.K22_SlidFless12.Read(i, 0)); f.Status.K22Inv.SetReal(col, row, f.Status.K22_SlidFless12.Read(i, 0)); }
        }


        #endregion

        #region COMPUTAZIONE FRECCIA ELEMENTO INFERIORE e CORRELAZIONE CON ELEMENTO SUPERIORE(PIANO SBAGLIATI PER SEPLIFICARE IL FOR)
        /// <summary>
        /// Fills the upper triangle of the Euler–Bernoulli 4×4 stiffness in DOF order [translation,
        /// rotation, translation, rotation]. Plane 1 flips the sign of every translation–rotation
        /// term. With EI = 2 and L = 1, plane 0 gives 24, 12, −24, 12 on row 0; 8, −12, 4 on row 1;
        /// 24, −12 on row 2; and 8 on row 3.
        /// </summary>
        public void ComputeflessSegment(ref MatrixManager.MatrixBase A, double EI, double L, int piano)
        {
            switch (piano)
            {
                case 0:
                    {
                        A.Set(0, 0, 12 * EI / (L * L * L));
                        A.Set(0, 1, 6 * EI / (L * L));
                        A.Set(0, 2, -12 * EI / (L * L * L));
                        A.Set(0, 3, 6 * EI / (L * L));

                        A.Set(1, 1, 4 * EI / (L));
                        A.Set(1, 2, -6 * EI / (L * L));
                        A.Set(1, 3, 2 * EI / (L));

                        A.Set(2, 2, 12 * EI / (L * L * L));
                        A.Set(2, 3, -6 * EI / (L * L));

                        A.Set(3, 3, 4 * EI / (L));

                        break;
                    }
                default:
                    {
                        A.Set(0, 0, 12 * EI / (L * L * L));
                        A.Set(0, 1, -6 * EI / (L * L));
                        A.Set(0, 2, -12 * EI / (L * L * L));
                        A.Set(0, 3, -6 * EI / (L * L));

                        A.Set(1, 1, 4 * EI / (L));
                        A.Set(1, 2, +6 * EI / (L * L));
                        A.Set(1, 3, 2 * EI / (L));

                        A.Set(2, 2, 12 * EI / (L * L * L));
                        A.Set(2, 3, 6 * EI / (L * L));

                        A.Set(3, 3, 4 * EI / (L));

                        break;
                    }
            }
        }
        /// <summary>
        /// Scatters A by the codes from Computegdlsegmant. End–end pairs (code &lt; 4) go to
        /// UpdateKf12 or UpdateKf13, upper triangle only. End–internal pairs go to K12_p2 or K12_p3
        /// at (end, code − 4). Internal–internal upper pairs go to K22_p2 or K22_p3. Internal–end
        /// pairs are skipped because their end–internal mirror carries the term. For example, codes
        /// [0, 1, 4, 5] add A(0,2) to K12_p2(0,0).
        /// </summary>
        public void AssembleflessSegment(ref MatrixManager.MatrixBase A, int piano, int segment)
        {
            int[] gdlsegmant = new int[4];
            Computegdlsegmant(ref gdlsegmant, segment, NSections);

            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    if (gdlsegmant[j] < 4 && gdlsegmant[j] >= gdlsegmant[i])
                    {
                        if (piano == 0) UpdateKf12(gdlsegmant[i], gdlsegmant[j], A.Read(i, j));
                        else UpdateKf13(gdlsegmant[i], gdlsegmant[j], A.Read(i, j));
                    }
                    else if (gdlsegmant[i] < 4 && gdlsegmant[j] >= 4)
                    {
                        if (piano == 0) Status.K12_p2.Set(gdlsegmant[i], gdlsegmant[j] - 4, Status.K12_p2.Read(gdlsegmant[i], gdlsegmant[j] - 4) + A.Read(i, j));
                        else Status.K12_p3.Set(gdlsegmant[i], gdlsegmant[j] - 4, Status.K12_p3.Read(gdlsegmant[i], gdlsegmant[j] - 4) + A.Read(i, j));
                    }
                    else if (gdlsegmant[i] >= 4 && gdlsegmant[j] >= gdlsegmant[i])
                    {
                        if (piano == 0) Status.K22_p2.Set(gdlsegmant[i] - 4, gdlsegmant[j] - 4, Status.K22_p2.Read(gdlsegmant[i] - 4, gdlsegmant[j] - 4) + A.Read(i, j));
                        else Status.K22_p3.Set(gdlsegmant[i] - 4, gdlsegmant[j] - 4, Status.K22_p3.Read(gdlsegmant[i] - 4, gdlsegmant[j] - 4) + A.Read(i, j));
                    }
                }
        }
        #endregion

        #region COMPUTAZIONE FRECCIA ELEMENTO INFERIORE e CORRELAZIONE CON ELEMENTO SUPERIORE(PIANO SBAGLIATI PER SEPLIFICARE IL FOR)
        /// <summary>
        /// gdlsegmant[0]=idx primo nodo presente _ gdlsegmant[1]=idx secooncco nodo presente _ rispetto a nodi interamente SX o DX
        /// </summary>
        private void ComputeAssialTorsionalgdlsegmant(ref int[] gdl, int idx, int nsegmenti)
        {
            // Two-entry axial and torsion map: codes 0 and 1 are the left and right frame ends,
            // and codes 2 or more are internal node index + 2. Segment 0 gives [0, 2] and the last
            // segment gives [n, 1]. A middle segment idx gives [idx+1, idx+2]; for example, idx =
            // 2 maps to internal nodes 1 and 2. The bound used is NSections, not nsegmenti.
            if (idx == 0)
            {
                gdl[0] = 0;
                gdl[1] = 2;
            }
            else if (idx == NSections - 1)
            {
                gdl[1] = 1;
                gdl[0] = 2 + NSections - 2;
            }
            else
            {
                gdl[0] = 2 + idx - 1;
                gdl[1] = 2 + idx;
            }

            return;
        }
        /// <summary>
        /// ComputeSegmentDisp
        /// </summary>
        public void ComputeSegmentDisp(int index_seg, int[] gdl, int OPT,ref double[] du)
        {
            FrameDB f = this;
            // Gathers total displacements of the segment's DOFs into du. For the bending planes
            // (OPT 0 and 1), an end code reads U at the same local position (U[0..3] for plane 0,
            // U[4..7] for plane 1). An internal code reads U_int_fless12 or U_int_fless13 at code
            // − 4.
            if (OPT == 0)
            {
                if (gdl[0] < 4) du[0] = f.Status.U[0];
                else du[0] = f.Status.U_int_fless12[gdl[0] - 4];
                if (gdl[2] < 4) du[2] = f.Status.U[2];
                else du[2] = f.Status.U_int_fless12[gdl[2] - 4];

                if (gdl[1] < 4) du[1] = f.Status.U[1];
                else du[1] = f.Status.U_int_fless12[gdl[1] - 4];
                if (gdl[3] < 4) du[3] = f.Status.U[3];
                else du[3] = f.Status.U_int_fless12[gdl[3] - 4];
            }
            else if (OPT == 1)
            {
                if (gdl[0] < 4) du[0] =f.Status.U[4];
                else du[0] = f.Status.U_int_fless13[gdl[0] - 4];
                if (gdl[2] < 4) du[2] = f.Status.U[6];
                else du[2] = f.Status.U_int_fless13[gdl[2] - 4];

                if (gdl[1] < 4) du[1] = f.Status.U[5];
                else du[1] = f.Status.U_int_fless13[gdl[1] - 4];
                if (gdl[3] < 4) du[3] = f.Status.U[7];
                else du[3] = f.Status.U_int_fless13[gdl[3] - 4];
            }
            else if (OPT == 2)
            {
                // For axial and torsion the segment index is used instead of the codes, and only
                // du[0] and du[1] are written. Segment 0 pairs the left end with internal node 0;
                // the last segment pairs internal node n−2 with the right end; the others pair
                // nodes index−1 and index.
                if (index_seg == 0)
                {
                    du[0] = f.Status.U[8];
                    du[1] = f.Status.U_int_ass[0];
                }
                else if (index_seg == NSections - 1)
                {
                    du[1] = f.Status.U[9];
                    du[0] = f.Status.U_int_ass[NSections - 2];
                }
                else
                {
                    du[0] = f.Status.U_int_ass[index_seg - 1];
                    du[1] = f.Status.U_int_ass[index_seg];
                }
            }
            else if (OPT == 3)
            {
                if (index_seg == 0)
                {
                    du[0] = f.Status.U[10];
                    du[1] = f.Status.U_int_tors[0];
                }
                else if (index_seg == NSections - 1)
                {
                    du[1] = f.Status.U[11];
                    du[0] = f.Status.U_int_tors[NSections - 2];
                }
                else
                {
                    du[0] = f.Status.U_int_tors[index_seg - 1];
                    du[1] = f.Status.U_int_tors[index_seg];
                }
            }
        }
        /// <summary>
        /// ComputeSegmentDisp
        /// </summary>
        private double ComputeAverageSegmentDisp(int index_seg, int[] gdl, int OPT)
        {
            // Returns one increment per segment: the average of its two internal node values, or,
            // for a segment touching an end, that end's increment alone. OPT 4 and 5 are the
            // translations (codes 0 and 2), OPT 0 and 1 the rotations (codes 1 and 3), OPT 2 axial
            // and OPT 3 torsion; any other OPT gives 0. For example, internal translations of
            // 0.002 and 0.004 average to 0.003.
            double du = 0.0;

            if (OPT == 4)
            {
                // An end segment reads dU[0] for segment 0 and dU[2] otherwise, so the last
                // segment takes the right end.
                if (gdl[0] < 4 || gdl[2] < 4)
                {
                    if (index_seg == 0) du = Status.dU[0];
                    else du = Status.dU[2];
                }
                else
                {
                    du = Status.dU_int_fless12[gdl[0] - 4];
                    du += Status.dU_int_fless12[gdl[2] - 4];
                    du *= 0.5;
                }
            }
            else if (OPT == 0)
            {
                if (gdl[1] < 4 || gdl[3] < 4)
                {
                    if (index_seg == 0) du = Status.dU[1];
                    else du = Status.dU[3];
                }
                else
                {
                    du = Status.dU_int_fless12[gdl[1] - 4];
                    du += Status.dU_int_fless12[gdl[3] - 4];
                    du *= 0.5;
                }
            }
            else if (OPT == 5)
            {
                if (gdl[0] < 4 || gdl[2] < 4)
                {
                    if (index_seg == 0) du = Status.dU[4];
                    else du = Status.dU[6];
                }
                else
                {
                    du = Status.dU_int_fless13[gdl[0] - 4];
                    du += Status.dU_int_fless13[gdl[2] - 4];
                    du *= 0.5;
                }
            }
            else if (OPT == 1)
            {
                // Here the end increment is chosen by which code is an end DOF, not by index_seg.
                if (gdl[1] < 4)
                    du = Status.dU[5];
                else if (gdl[3] < 4)
                    du = Status.dU[7];
                else
                {
                    du = Status.dU_int_fless13[gdl[1] - 4];
                    du += Status.dU_int_fless13[gdl[3] - 4];
                    du *= 0.5;
                }
            }
            else if (OPT == 2)
            {
                if (index_seg == 0)
                    du = Status.dU[8];
                else if (index_seg == NSections - 1)
                    du = Status.dU[9];
                else
                {
                    du = Status.dU_int_ass[index_seg - 1];
                    du += Status.dU_int_ass[index_seg];
                    du *= 0.5;
                }
            }
            else if (OPT == 3)
            {
                if (index_seg == 0)
                    du = Status.dU[10];
                else if (index_seg == NSections - 1)
                    du = Status.dU[11];
                else
                {
                    du = Status.dU_int_tors[index_seg - 1];
                    du += Status.dU_int_tors[index_seg];
                    du *= 0.5;
                }
            }


            return du;
        }
        /// <summary>
        /// Adds segment i's internal forces, computed from total displacements, into the end vector
        /// F and the internal vector Fint. Both are accumulated, so they must be cleared before the
        /// first segment. For each plane, bending is A·du; end codes go to F[code + 4·piano] and
        /// internal codes to Fint[code − 4 + 2(n−1)·piano].
        /// </summary>
        public override void GetResistingForceInteractingFrame(int i, Objects.Section.FrameSection fs, ref double[] F, ref double[] Fint)
        {
            FrameDB f = this;
            double L;

            MatrixManager.MatrixBase A = new MatrixManager.MatrixBase(true, 4, 4);
            int[] gdlsegment = new int[4];
            double[] du = new double[4];
            double[] dF = new double[4];

            L = f.GetLSegment(i);

            //Flessione piano XZ **********************************************************************************************
            for (int piano = 0; piano < 2; piano++)
            {
                double EI = fs.GetEICurrentPlan(piano);

                f.Computegdlsegmant(ref gdlsegment, i, f.NSections);
                f.ComputeflessSegment(ref A, EI, L, piano);
                f.ComputeSegmentDisp(i, gdlsegment, piano, ref du);


                for (int j = 0; j < 4; j++)
                {
                    dF[j] = 0;
                    for (int k = 0; k < 4; k++)
                        dF[j] += A.Read(j, k) * du[k];
                }
                for (int j = 0; j < 4; j++)
                {
                    int idx_F;
                    if (gdlsegment[j] < 4)
                    {
                        idx_F = gdlsegment[j] + 4 * piano;
                        F[idx_F] += dF[j];
                    }
                    else
                    {
                        idx_F = gdlsegment[j] - 4 + 2 * (f.NSections - 1) * piano;
                        Fint[idx_F] += dF[j];
                    }
                }
            }
            //Torsione **********************************************************************************************
            f.ComputeAssialTorsionalgdlsegmant(ref gdlsegment, i, f.NSections);
            f.ComputeSegmentDisp(i, gdlsegment, 2, ref du);
            dF[0] = fs.GetEA() / L * (du[0] - du[1]);
            dF[1] = -dF[0];
            for (int j = 0; j < 2; j++)
            {
                if (gdlsegment[j] < 2)
                    F[8 + gdlsegment[j]] += dF[j];
                else
                    Fint[4 * (f.NSections - 1) + (gdlsegment[j] - 2)] += dF[j];
            }
            // Torsion repeats the scheme with GJt, placing end forces at F[10 + code] and internal
            // forces at Fint[5(n−1) + code − 2].
            f.ComputeSegmentDisp(i, gdlsegment, 3, ref du);
            dF[0] = fs.GetGJt() / L * (du[0] - du[1]);
            dF[1] = -dF[0];
            for (int j = 0; j < 2; j++)
            {
                if (gdlsegment[j] < 2)
                    F[10 + gdlsegment[j]] += dF[j];
                else
                    Fint[5 * (f.NSections - 1) + (gdlsegment[j] - 2)] += dF[j];
            }
        }

        /// <summary>
        /// scorre 0..NSezioni della Shape: i gdl canonici di Shape sono i miei gdl della sezione attuale vengono riempiti o (L AFF PRESENTI GIA' IN U)+ Affine cinematico
        /// e poi nella sezione attuale vengono MOLTIPLICATI x OGNI ZETA di Shape (vettore di Ntot posizioni che verrà istanziato in seguito con i valori di zeta) e PER I 4 GDL DELLA SEZIONE
        /// e CON SHAPEFUNCTIONS:
        /// Nx, Ny,Nz,Gx,Gy,Nx'_,Ny',Nz',Gx',Gy'(note: con la prima BAR indichiamo per la traslazione=> Nz'= -df/dx e NON df/dx come avremmo dovuto => metodo "GetNBar_DistorsioneChiusura"; la seconda BAR mette un MENO rispetto a quanto avremmo dovuto fare per la rotazione G2y'' => metodo "GetNBar_rot"
        /// </summary>
        public override void UpdateUElem(MatrixManager.LinearSystem LS)
        {
            FrameDB f = this;
            int idx_gdl;
            int nAff = f.Aff.Count;

            // Each U[i] gains Σ_j X(gdl_j − 1)·alfa_j over the entries of Aff[i]. The −1 turns the
            // 1-based DOF numbers stored in Aff into the 0-based index of LS.GetX, and the
            // position of Aff[i] in the list is its local DOF index.
            for (int i = 0; i < nAff; i++)
            {
                for (int j = 0; j < f.Aff[i].N; j++)
                {
                    idx_gdl = f.Aff[i].Read_Gdl(j) - 1;
                    f.Status.U[i] += LS.GetX(idx_gdl) * f.Aff[i].Read_Alfa(j);
                }
            }
            // Section values are then refreshed. Without interfaces they are recomputed as totals
            // from U, overwriting earlier values. With interfaces, averaged increments are added
            // from the current Status.dU and dU_int arrays, which this method leaves unchanged.
            for (int k = 0; k < NSections; k++) //Sezioni frame
            {
                FrameSection s = Model.GetIstance().Collections.FrameSections.Get(SectionKeys[k]) as FrameSection;

                if (NI == 0)
                {
                    ComputeDisplacemntAndRotation(s);
                }
                else
                {
                    ComputeDisplacemntAndRotation_FrameInteract(s, k);
                }
            }
        }


        #endregion

    }
}
