/*
 * Assembles a single stiffness matrix K for a chain of frame segments joined to a set of MF
 * interfaces. Each interface adds a block of six degrees of freedom, numbered after the twelve
 * outer ones of the chain and the six of each inner junction. ComputeAff must run first because it
 * creates the reusable afference buffers. ComputeK then zeroes K, adds the flexural, sliding and
 * out-of-plane sliding springs of every interface through AssembleKLink, and last adds each
 * segment's own stiffness through AssembleKSegment. Frames, interfaces and nodes are fetched by
 * key from the Model singleton each time they are needed.
 */
using System.Collections.Generic;

using Objects;
using Objects.ComputationalElements;

using MatrixManager;

namespace ModelLibrary.ComputationalElements
{
    public class FrameInteract : ComputationalElement
    {
        /// <summary>
        /// The order matters: the position of a key is the segment index that GetAffSegment uses to
        /// place that segment's two ends in the chain numbering.
        /// </summary>
        List<int> FrameKeys = new List<int>();
        /// <summary>
        /// Position idxI in this list selects the six-DOF block starting at 12 + 6 * (Nsegments -
        /// 1) + 6 * idxI.
        /// </summary>
        List<int> InterfaceKeys = new List<int>();

        public override bool isMacroElement { get => false; }
        public override Objects.ElementStates.BaseObjectStateDBclass state { get => null; }

        /// <summary>
        /// Twelve afferences, one per local DOF of a segment (six per end), refilled for each
        /// segment; allocated only in ComputeAff.
        /// </summary>
        AfferenceMatrix[] AffSeg;
        /// <summary>
        /// Pair used by every link: [0] holds the interface-side combination and [1] the node-side
        /// combination, which AssembleKLink couples with opposite signs.
        /// </summary>
        AfferenceMatrix[] AffNl;


        /// <summary>
        /// Not allocated here, so it must already be sized before ComputeK; every assembly step
        /// adds into it rather than overwriting.
        /// </summary>
        public MatrixBase K;

        #region Properties
        /// <summary>
        /// Sum of the lengths of the frames referenced by FrameKeys, i.e. the composite length.
        /// </summary>
        public double L
        {
            get
            {
                // An empty FrameKeys gives a length of 0.
                double sum = 0;
                for (int i = 0; i < FrameKeys.Count; i++)
                {
                    sum = sum + Model.GetIstance().Collections.Frames.Get(FrameKeys[i]).L;
                }

                return sum;
            }
        }

        // Numero dei segmenti
        public int Nsegments { get => FrameKeys.Count; }

        // Numero delle interfacce
        public int NI { get => InterfaceKeys.Count; }

        #endregion

        #region Affinità



        // Restituisce le afferenze totali del frame fittizio (concatenazione di frame interfacce diconnessioni)
        public override int GetDimAffTot()
        {
            // Tutti i gradi di libertà perchè danno origine ad afferenza
            return 12 + 6 * NI;
        }

        /// <summary>
        /// Only allocates empty buffers and returns gdl unchanged, so this element takes no global
        /// DOF numbers of its own; ComputeK and the link builders depend on these arrays existing.
        /// </summary>
        public override int ComputeAff(int gdl)
        {
            // Afferenze di ciascun segmento
            AffSeg = new AfferenceMatrix[12];
            for (int i = 0; i < 12; i++)
                AffSeg[i] = new AfferenceMatrix();

            // Afferenze del link dell'interfaccia
            AffNl = new AfferenceMatrix[2];
            for (int i = 0; i < 2; i++)
                AffNl[i] = new AfferenceMatrix();
            return gdl;
        }

        /// <summary>
        /// Marks the sparsity pattern: for each afference, every pair of the DOFs it touches is set
        /// in the mask, so coupled DOFs get a stored entry.
        /// </summary>
        public void ComputeMaskK(MaskMatrix Mask)
        {
            // Partecipazione di ciascun grado di libertà alla matrice di rigidezza
            for (int i = 0; i < GetDimAffTot(); i++)
            {
                // Aff comes from the base element and must hold at least GetDimAffTot entries.
                AfferenceMatrix Aff = this.Aff[i];

                for (int j = 0; j < Aff.N; j++)
                {
                    for (int j2 = 0; j2 < Aff.N; j2++)
                    {
                        // Stored DOF numbers are 1-based, while the mask is indexed from 0.
                        int sigma = Aff.Read_Gdl(j) - 1;
                        int phy = Aff.Read_Gdl(j2) - 1;

                        // Setta il valore della maschera a 1
                        Mask.Set(sigma, phy);
                    }
                }
            }
        }

        #endregion

        #region K

        /// <summary>
        /// All interface links are added before any segment, and both stages accumulate into K, so
        /// the order only affects floating-point summation.
        /// </summary>
        public override void ComputeK(double alfa)
        {
            // Required because AssembleKLink and AssembleKSegment only add to existing entries.
            K.SetZero();

            // Pulisce le Afferenze dei segmenti
            for (int i2 = 0; i2 < 12; i2++)
                AffSeg[i2].Clear();

            // Lavora per ogni interfaccia
            for (int i = 0; i < NI; i++)
            {
                // Calcola le rigidezze di ogni link per questa specifica interfaccia
                ComputeKFlessInt(i, alfa);
                ComputeKSlidInt(i, alfa);
                ComputeKSlidOPInt(i, alfa);
            }

            new MatrixBase().Set(12, 12, 0);

            // Calcola la rigidezza del singolo segmento
            for (int i = 0; i < Nsegments; i++)
            {
                // GetAffSegment appends to these afferences, so without clearing each segment
                // would inherit the previous one's DOFs.
                for (int i2 = 0; i2 < 12; i2++)
                    AffSeg[i2].Clear();

                // Soggetta alla Massa come multilineare
                Model.GetIstance().Collections.Frames.Get(FrameKeys[i]).ComputeK(alfa);

                // Assemblo K attraverso le afferenze XG**
                AssembleKSegment(i, AffSeg);
            }
        }

        // Attenzione ai valori di K.
        // Questi valori sono valori che lavorano sul condensato di tutti gli elementi
        private void GetAffFlessLink(int idxI, int row, int idx)
        {
            // Index just before the interface's block; for example Nsegments = 3 and idxI = 1 give
            // 12 + 12 + 6 = 30, so the link uses DOFs 31, 32 and 34.
            int gdlIdx = 12 + 6 * (Nsegments - 1) + 6 * idxI;

            InterfaceMF i = Model.GetIstance().Collections.InterfacesMF.Get(InterfaceKeys[idxI]);

            // Pulisci Afferenze Link
            ClearAffNl();

            AfferenceMatrix AffFless = AffNl[0];
            AfferenceMatrix AffNode = AffNl[1];

            AffFless.Add_Gdl(gdlIdx + 1);
            // Coefficients divide the spring's Getdj and Getdi values by the interface length, so
            // the link term is a length-normalised combination of the block's DOFs.
            AffFless.Add_Alfa(i.Getdj(row, idx) / i.Length);

            AffFless.Add_Gdl(gdlIdx + 2);
            AffFless.Add_Alfa(i.Getdi(row, idx) / i.Length);

            AffFless.Add_Gdl(gdlIdx + 4);
            AffFless.Add_Alfa(-i.EccSpring(row, idx));

            // Dot products of the interface's E2 axis with this element's E2 and E3 axes,
            // weighting the node's second and third DOFs.
            double T11 = i.ReferenceSystemE2.X * ReferenceSystemE2.X + i.ReferenceSystemE2.Y * ReferenceSystemE2.Y + i.ReferenceSystemE2.Z * ReferenceSystemE2.Z;
            double T12 = i.ReferenceSystemE2.X * ReferenceSystemE3.X + i.ReferenceSystemE2.Y * ReferenceSystemE3.Y + i.ReferenceSystemE2.Z * ReferenceSystemE3.Z;

            // Node DOFs are 1-based, with 6 per node.
            AffNode.Add_Gdl(idx * 6 + 2);
            AffNode.Add_Alfa(T11);

            AffNode.Add_Gdl(idx * 6 + 3);
            AffNode.Add_Alfa(T12);

            AffNode.Add_Gdl(idx * 6 + 4);
            AffNode.Add_Alfa(-i.EccSpring(row, idx));
        }

        /// <summary>
        /// Builds the afferences of one in-plane sliding spring: interface DOF gdlIdx + 3 on one
        /// side, and on the other the node's first DOF plus its fifth and sixth DOFs scaled by the
        /// lever arm H.
        /// </summary>
        private void GetAffSlidLink(int idxI, int idx, float H)
        {
            InterfaceMF i = Model.GetIstance().Collections.InterfacesMF.Get(InterfaceKeys[idxI]);

            int gdlIdx = 12 + 6 * (Nsegments - 1) + 6 * idxI;

            ClearAffNl();

            AfferenceMatrix AffSlid = AffNl[0];
            AfferenceMatrix AffNode = AffNl[1];

            AffSlid.Add_Gdl(gdlIdx + 3);
            AffSlid.Add_Alfa(1);

            // The same projection as in the flexural link, using the interface's E3 axis instead
            // of E2.
            double T21 = i.ReferenceSystemE3.X * ReferenceSystemE2.X + i.ReferenceSystemE3.Y * ReferenceSystemE2.Y + i.ReferenceSystemE3.Z * ReferenceSystemE2.Z;
            double T22 = i.ReferenceSystemE3.X * ReferenceSystemE3.X + i.ReferenceSystemE3.Y * ReferenceSystemE3.Y + i.ReferenceSystemE3.Z * ReferenceSystemE3.Z;

            AffNode.Add_Gdl(idx * 6 + 1);
            AffNode.Add_Alfa(1);

            AffNode.Add_Gdl(idx * 6 + 5);
            AffNode.Add_Alfa(H * T21);

            AffNode.Add_Gdl(idx * 6 + 6);
            AffNode.Add_Alfa(H * T22);
        }

        /// <summary>
        /// Builds the afferences of one out-of-plane sliding spring; the node side mirrors the
        /// flexural link but uses -H as the coefficient of the fourth DOF.
        /// </summary>
        private void GetAffSlidOPLink(int idxI, int idx, float H)
        {
            InterfaceMF i = Model.GetIstance().Collections.InterfacesMF.Get(InterfaceKeys[idxI]);

            int gdlIdx = 12 + 6 * (Nsegments - 1) + 6 * idxI;

            double T11 = i.ReferenceSystemE3.X * ReferenceSystemE2.X + i.ReferenceSystemE3.Y * ReferenceSystemE2.Y + i.ReferenceSystemE3.Z * ReferenceSystemE2.Z;
            double T12 = i.ReferenceSystemE3.X * ReferenceSystemE3.X + i.ReferenceSystemE3.Y * ReferenceSystemE3.Y + i.ReferenceSystemE3.Z * ReferenceSystemE3.Z;

            ClearAffNl();

            AfferenceMatrix AffSlidOP = AffNl[0];
            AfferenceMatrix AffNode = AffNl[1];

            AffSlidOP.Add_Gdl(gdlIdx + 5);
            AffSlidOP.Add_Alfa(i.Getdj(idx, 0) / i.Length);

            AffSlidOP.Add_Gdl(gdlIdx + 6);
            AffSlidOP.Add_Alfa(i.Getdj(idx, 0) / i.Length);

            AffNode.Add_Gdl(idx * 6 + 2);
            AffNode.Add_Alfa(T11);

            AffNode.Add_Gdl(idx * 6 + 3);
            AffNode.Add_Alfa(T12);

            AffNode.Add_Gdl(idx * 6 + 4);
            AffNode.Add_Alfa(-H);
        }

        /// <summary>
        /// For Nsegments = 3 this gives segment 0 ends at 13..18 and 1..6, segment 1 at 1..6 and
        /// 7..12, and segment 2 at 7..12 and 19..24, so adjacent segments share their junction
        /// DOFs. With one segment the ends are 1..6 and 7..12.
        /// </summary>
        private void GetAffSegment(int idx, AfferenceMatrix[] AffSeg)
        {
            // Prima parte
            for (int i = 0; i < 6; i++)
            {
                // The first segment's start end takes the first outer block, placed after all
                // inner junctions.
                if (idx == 0)
                    AffSeg[i].Add_Gdl(6 * (Nsegments - 1) + i + 1);
                else
                    AffSeg[i].Add_Gdl(6 * (idx - 1) + i + 1);
                AffSeg[i].Add_Alfa(1);
            }

            // Seconda parte
            for (int i = 0; i < 6; i++)
            {
                // idx runs from 0 to Nsegments-1 in ComputeK, so the last segment takes this end
                // branch.
                if (idx == Nsegments - 1)
                    AffSeg[i + 6].Add_Gdl(6 * (Nsegments - 1) + 6 + i + 1);
                else
                    AffSeg[i + 6].Add_Gdl(6 * idx + i + 1);
                AffSeg[i + 6].Add_Alfa(1);
            }
        }

        // Qui sono in gioco Afferenze del singolo frame. (e delle interfacce facciamo riferimento all'XG finale))
        private void AssembleKLink(double kl)
        {
            // For a link, K gains kl * (a - b)(a - b) where a and b are the two combinations: the
            // same-side products get +1 and the cross products -1. For example, AffNl[0] = {DOF 3,
            // 1} and AffNl[1] = {DOF 1, 1} add kl at (2,2) and (0,0) and -kl at (2,0) and (0,2).
            double f;
            for (int i = 0; i < 2; i++)
            {
                for (int i2 = 0; i2 < 2; i2++)
                {
                    for (int j = 0; j < AffNl[i].N; j++)
                    {
                        for (int j2 = 0; j2 < AffNl[i2].N; j2++)
                        {
                            // Calcola il valore dell'afferenza
                            if (i == i2)
                                f = 1;
                            else
                                f = -1;

                            K.Set(AffNl[i].Gdl[j] - 1, AffNl[i2].Gdl[j2] - 1,
                                  K.Read(AffNl[i].Gdl[j] - 1, AffNl[i2].Gdl[j2] - 1) + kl * f * AffNl[i].Alfa[j] * AffNl[i2].Alfa[j2]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the segment stiffness, already computed, into K through the segment afferences;
        /// GetAffSegment appends to AffSeg, so it must be cleared beforehand, which ComputeK does
        /// before each segment.
        /// </summary>
        private void AssembleKSegment(int idx, AfferenceMatrix[] AffSeg)
        {
            double r, c;
            int x, y;

            Frame s = Model.GetIstance().Collections.Frames.Get(FrameKeys[idx]);

            // Ottiene l'afferenza del singolo segmento
            GetAffSegment(idx, AffSeg);

            // Se AffSeg è corretto basta assemblare usando la matrice di rigidezza del segmento e assemblando l'equilibrio come se fosse il caso multilineare
            for (int i = 0; i < 12; i++)
            {
                for (int i2 = 0; i2 < 12; i2++)
                {
                    // Each local entry (i, i2) is spread over every DOF pair that the two
                    // afferences reach, which amounts to A^T Kseg A.
                    for (int j = 0; j < AffSeg[i].N; j++)
                    {
                        for (int j2 = 0; j2 < AffSeg[i2].N; j2++)
                        {
                            x = AffSeg[i].Gdl[j] - 1;
                            y = AffSeg[i2].Gdl[j2] - 1;
                            r = AffSeg[i].Alfa[j];
                            c = AffSeg[i2].Alfa[j2];

                            K.Set(x, y,
                                      K.Read(x, y) + s.Status.K.Read(i, i2) * r * c);
                        }
                    }
                }
            }
        }
        #endregion

        #region Support

        /// <summary>
        /// Both buffers must exist, so ComputeAff has to run before any link is built.
        /// </summary>
        private void ClearAffNl()
        {
            // Afferenze del link dell'interfaccia
            AffNl[0].Clear();
            AffNl[1].Clear();
        }

        /// <summary>
        /// Adds a flexural link for every row and spring of the interface, with each spring's
        /// stiffness taken at alfa.
        /// </summary>
        private void ComputeKFlessInt(int idxI, double alfa)
        {
            double Klink;

            InterfaceMF i = Model.GetIstance().Collections.InterfacesMF.Get(InterfaceKeys[idxI]);

            for (int n = 0; n < i.Nrow; n++)
            {
                for (int j = 0; j < i.Nspring; j++)
                {
                    // Primo Link flessionale
                    Klink = i.Trasv[i.idx(n, j)].GetK(alfa);

                    // AssembleKLink reads AffNl, so the afferences of each spring must be rebuilt
                    // just before it is assembled.
                    GetAffFlessLink(idxI, n, j);

                    AssembleKLink(Klink);
                }
            }
        }

        private void ComputeKSlidInt(int idxI, double alfa)
        {
            double Klink;
            float H;

            Node nI;
            // The lever arm is measured from the first NodeC of this element.
            Node nF = Model.GetIstance().Collections.Nodes.Get(GetNodeCKeysList()[0]);
            InterfaceMF i = Model.GetIstance().Collections.InterfacesMF.Get(InterfaceKeys[idxI]);

            for (int j = 0; j < i.Nspring; j++)
            {
                // Secondo Link Scorrimento Nell' interfaccia
                nI = Model.GetIstance().Collections.Nodes.Get(i.NodeKey1);

                // H is the distance between the interface's first node and nF; for example, points
                // (3,4,0) and (0,0,0) give sqrt(9 + 16) = 5.
                H = UtilityLibrary.Matematics.Operations.pow(nI.X - nF.X, 2) + UtilityLibrary.Matematics.Operations.pow(nI.Y - nF.Y, 2) + UtilityLibrary.Matematics.Operations.pow(nI.Z - nF.Z, 2);

                H = UtilityLibrary.Matematics.Operations.sqrt(H);

                Klink = i.Slid[j].GetK(alfa);

                GetAffSlidLink(idxI, j, H);

                AssembleKLink(Klink);
            }
        }

        /// <summary>
        /// Same loop as ComputeKSlidInt, but it takes the SlidOutPlan springs and builds
        /// out-of-plane afferences.
        /// </summary>
        private void ComputeKSlidOPInt(int idxI, double alfa)
        {
            double Klink;
            float H;

            InterfaceMF i = Model.GetIstance().Collections.InterfacesMF.Get(InterfaceKeys[idxI]);
            Node nI;
            Node nF = Model.GetIstance().Collections.Nodes.Get(GetNodeCKeysList()[0]);

            for (int j = 0; j < i.Nspring; j++)
            {
                // Terzo link : Scorrimento nel piano
                nI = Model.GetIstance().Collections.Nodes.Get(i.NodeKey1);

                H = UtilityLibrary.Matematics.Operations.pow(nI.X - nF.X, 2) + UtilityLibrary.Matematics.Operations.pow(nI.Y - nF.Y, 2) + UtilityLibrary.Matematics.Operations.pow(nI.Z - nF.Z, 2);

                H = UtilityLibrary.Matematics.Operations.sqrt(H);

                Klink = i.SlidOutPlan[j].GetK(alfa);

                GetAffSlidOPLink(idxI, j, H);

                AssembleKLink(Klink);
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Adds nothing to the base assembly.
        /// </summary>
        public override void AssembleK(LinearSystem LS)
        {
            base.AssembleK(LS);
        }
        #endregion
    }
}
