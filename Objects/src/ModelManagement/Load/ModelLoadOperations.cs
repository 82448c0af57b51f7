using System;
using System.Collections.Generic;
using System.Linq;
using MatrixManager;
using CommonObjectManagement;
using Microsoft.Xna.Framework;
using ModelLibrary;
using Objects;
using Objects.Analyses;
using Objects.ComputationalElements;
using Objects.Loads;
using Objects.Material;
using Objects.Template;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace ModelManagement.Load
{
    public static class ModelLoadOperations
    {
        public delegate void LogAnalysisEventHandler(string Val);
        /// <summary>
        /// Used for graphic interface in windows
        /// </summary>
        public static event LogAnalysisEventHandler LogAnalysisEvent;
        internal static void LogAnalysisEvent_RaiseEvent(string Val)
        {
            if (LogAnalysisEvent != null)
                LogAnalysisEvent(Val);
        }
        //****************************************
        public delegate void ProgressAnalysisEventHandler(double Val);
        /// <summary>
        /// Used for graphic interface in windows
        /// </summary>
        public static event ProgressAnalysisEventHandler ProgressAnalysisEvent;
        internal static void ProgressAnalysisEvent_RaiseEvent(double Val)
        {
            if (ProgressAnalysisEvent != null)
                ProgressAnalysisEvent(Val);
        }

        /// <summary>
        /// Dispatches a StaticLoad to the element type it targets; each element's own
        /// ComputeStaticLoad adds it to that element's load vector. Fo is passed through by ref and
        /// serves as the running global resultant that later defines the analysis reference force.
        /// Element types that are not listed are silently ignored.
        /// </summary>
        public static void ComputeLocalNodalForce(Collections Collections, StaticLoad SL, ref Vector3 Fo)
        {
            List<Node> Ns=null;
            switch (SL.ElementType)
            {


                case ElementTypeEnum.NodeC:
                    ModelManagement.ComputationalElementsOperations.NodeCOperations.ComputeStaticLoad(Collections.NodeC.Get(SL.ElementId).GetAs<NodeC>(), SL, ref Fo);
                    break;
                case ElementTypeEnum.Frame:
                    ModelManagement.ComputationalElementsOperations.FrameOperations.ComputeStaticLoad(Collections.Frames.Get(SL.ElementId).GetAs<Frame>(),SL, ref Fo);
                    break;

                case ElementTypeEnum.Slab:
                    Collections.Slabs.Get(SL.ElementId).GetAs<Slab>().ComputeStaticLoad(ref Collections, SL, ref Fo);
                    break;

                case ElementTypeEnum.Quad:
                    Quad q =Collections.Quads.Get(SL.ElementId).GetAs<Quad>();
                    Ns = q.getNodes(null);
                    q.ComputeStaticLoad(Ns, SL, ref Fo);
                    break;

                case ElementTypeEnum.Fiber:
                
                    Fiber fi = Collections.Fibers.Get(SL.ElementId).GetAs<Fiber>();
                   
                    Ns = fi.getNodes(null);
                    fi.ComputeStaticLoad(Ns, SL, ref Fo);
                 
                    break;

                case ElementTypeEnum.Vertex:
                    Vertex v = Collections.Vertices.Get(SL.ElementId).GetAs<Vertex>();
                    Ns = v.getNodes(null);
                    v.ComputeStaticLoad(Ns, SL, ref Fo);
                    break;
                case ElementTypeEnum.Solid:
                    Solid S= Collections.Solids.Get(SL.ElementId).GetAs<Solid>();
                  
                    Ns = S.getNodes(null);
                    // Solids also need the nodes from GetNodeKeysListInf in addition to the
                    // standard node list.
                    List<Node> Ninf = S.getNodes(S.GetNodeKeysListInf());
                    ModelManagement.ComputationalElementsOperations.SolidOperations.ComputeStaticLoad(ref Collections, S, Ns, Ninf, SL, ref Fo);
                    break;
            }

            Ns = null;

        }

        /// <summary>
        /// Applies the increment multiplier to the local loads of every frame.
        /// </summary>
        public static void IncrLocalLoadsApplied(Collections Collections, double incrMult)
        {
            double Np = 0;
            // Progress is reported in percent. With zero frames perc is 0, but the loop body never
            // runs, so no division takes place.
            double perc = Collections.Frames.Count / 100.0;
            LogAnalysisEvent_RaiseEvent("AssembleLoad: set load vector of frame elements");
            ProgressAnalysisEvent_RaiseEvent(0);
            foreach (Frame F in Collections.Frames.Collection.Values)
            {
                ModelManagement.ComputationalElementsOperations.FrameOperations.IncrLocalLoadsApplied(F, incrMult);
                ProgressAnalysisEvent_RaiseEvent((int)(++Np / perc));
            }
        }

        /// <summary>
        /// Returns the combination coefficient that scales self-weight: the coefficient of the
        /// first load condition flagged as gravity, in row combination-1 of the combination table.
        /// </summary>
        public static CombinationCoefficientData GetCombCoeffGravity(Collections collections, Analysis an, int combination, bool CheckAnalysisDynamic)
        {
            CombinationCoefficientData cmbCoeffGravity = null;

            // Dynamic modal or seismic analyses get a zero coefficient here, so the self-weight
            // sections below skip gravity for them.
            if (CheckAnalysisDynamic)
            {
                if (an.AnalysisTypeEnum == UtilityLibrary.Tipi.TypeAnalysisEnum.Modal
                    || an.AnalysisTypeEnum == UtilityLibrary.Tipi.TypeAnalysisEnum.DynamicNonLinear)
                {
                    cmbCoeffGravity = new CombinationCoefficientData(TypeDataEnum.Undefined, 0, TypeDataEnum.Undefined);
                    return cmbCoeffGravity;
                }
            }

            LoadCombination LC = collections.LoadCombinations[an.LoadCombinationKey];
            // A null result (no combination or no gravity condition) is treated as a zero
            // coefficient by GenerateLoadsForceAnalysis.
            if (LC == null)
                return null;

            LoadCondition LoadConditionGravity = collections.LoadConditions.Values.FirstOrDefault(o => o.isGravity());
            if (LoadConditionGravity != null)
            {
                CombinationCoefficientData c_orig = LC.Coefficient.Rows[combination - 1][LoadConditionGravity.Name] as CombinationCoefficientData;
                // The constructor value is overwritten on the next line by the template-resolved
                // coefficient. Only TypeData is actually carried over from the table cell.
                cmbCoeffGravity = new CombinationCoefficientData(c_orig.TypeData, (float)c_orig.Value, TypeDataEnum.Undefined);
                cmbCoeffGravity.Value = (float)LoadTemplateManager.GetCoefficient(LC, combination, LoadConditionGravity, null);
            }
            else
                return null;

            return cmbCoeffGravity;

        }

        /// <summary>
        /// Second-order (P-delta) moments for every Quad. Pq[3..5] are rebuilt from scratch as Σ
        /// (u(point) − u(G)) × F, summed over line loads, point loads and interface forces, using
        /// the current displacement of each load point relative to the quad's centroid G.
        /// </summary>
        public static void ComputePDeltaLoads(Analysis an, int combination, Collections Collections)
        {
            Vector3 force, moment;
            LoadCombination LC = Collections.LoadCombinations[an.LoadCombinationKey];
            foreach (Quad Q in Collections.Quads.Collection.Values)
            {
                // The area returned by this call is discarded.
                UtilityLibrary.Matematics.Operations.Area(Q.GetArrayNodePoint(Collections), true);
                // Clears only the moment components of Pq. Pq[0..2] are left unchanged.
                Q.Pq[3] = 0;
                Q.Pq[4] = 0;
                Q.Pq[5] = 0;

                List<LineLoadElement> listLine = LoadElementOperations.GetLineLoadElements(Collections, Q);
                if (listLine != null)
                {
                    for (int l = 0; l < listLine.Count; l++)
                    {
                        foreach (LoadTemplateItem item in (Collections.Templates[listLine[l].IdLoadTemplate] as LoadTemplate).LoadtemplateItemList.Values)
                        {
                            LoadCondition cond = Collections.LoadConditions[item.IdLoadCondition];
                            // A line load is lumped as its resultant q·L·coefficient acting at the
                            // midpoint of the segment. For example, q = 2 over L = 3 with
                            // coefficient 1.5 gives 9 along item.Dir(Q).
                            Vector3 mid = 0.5f * (listLine[l].Points[0] + listLine[l].Points[1]);
                            float length = (listLine[l].Points[0] - listLine[l].Points[1]).Length();
                            force = item.LoadValue * length * LoadTemplateManager.GetCoefficient(LC, combination, cond, item) * item.Dir(Q);
                            moment = Vector3.Cross(Q.DisplacementsCurrent(1f, new Vector3[] { mid }, true)[0] - Q.DisplacementsCurrent(1f, new Vector3[] { Q.G }, true)[0], force);
                            Q.Pq[3] += moment.X;
                            Q.Pq[4] += moment.Y;
                            Q.Pq[5] += moment.Z;
                        }
                    }
                }

                List<PointLoadElement> listPoint = LoadElementOperations.GetPointLoadElements(Collections, Q);
                if (listPoint != null)
                {
                    for (int p = 0; p < listPoint.Count; p++)
                    {
                        foreach (LoadTemplateItem item in (Collections.Templates[listPoint[p].IdLoadTemplate] as LoadTemplate).LoadtemplateItemList.Values)
                        {
                            LoadCondition cond = Collections.LoadConditions[item.IdLoadCondition];
                            Vector3 point = listPoint[p].Point;
                            force = item.LoadValue * LoadTemplateManager.GetCoefficient(LC, combination, cond, item) * item.Dir(Q);
                            moment = Vector3.Cross(Q.DisplacementsCurrent(1f, new Vector3[] { point }, true)[0] - Q.DisplacementsCurrent(1f, new Vector3[] { Q.G }, true)[0], force);
                            Q.Pq[3] += moment.X;
                            Q.Pq[4] += moment.Y;
                            Q.Pq[5] += moment.Z;
                        }
                    }
                }

                // Interfaces on all four sides add their current forces. The sign is +1 when this
                // quad is the interface's first parent (as a Quad) and -1 otherwise, so that each
                // neighbour sees the reaction of the other.
                Interface ifc = null;
                int sign = 0;
                int countIfc = 0;
                for (int side = 0; side < 4; side++)
                {
                    if (side == 0)
                        countIfc = Q.Interfaces1.Count();
                    else if (side == 1)
                        countIfc = Q.Interfaces2.Count();
                    else if (side == 2)
                        countIfc = Q.Interfaces3.Count();
                    else
                        countIfc = Q.Interfaces4.Count();

                    for (int x = 0; x < countIfc; x++)
                    {
                        if (side == 0)
                            ifc = Collections.Interfaces.Get(Q.Interfaces1[x]);
                        else if (side == 1)
                            ifc = Collections.Interfaces.Get(Q.Interfaces2[x]);
                        else if (side == 2)
                            ifc = Collections.Interfaces.Get(Q.Interfaces3[x]);
                        else
                            ifc = Collections.Interfaces.Get(Q.Interfaces4[x]);

                        if (ifc.ParentElementKey1 == Q.Key && ifc.ParentTypeElement1 == ElementTypeEnum.Quad)
                            sign = 1;
                        else
                            sign = -1;

                        // Interface forces are stored in the interface's local system and rotated
                        // to global before the moment is taken.
                        Vector3 ifcForce = sign * ifc.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(ifc.Status.Forces);
                        moment = Vector3.Cross(Q.DisplacementsCurrent(1f, new Vector3[] { ifc.GetG() }, true)[0] - Q.DisplacementsCurrent(1f, new Vector3[] { Q.G }, true)[0], ifcForce);
                        Q.Pq[3] += moment.X;
                        Q.Pq[4] += moment.Y;
                        Q.Pq[5] += moment.Z;
                    }
                }
            }
        }

        public static bool GenerateLoadsForPushOverAnalysis(Collections Collections, Analysis an, int Combination, bool plotLoads = false)
        {
            return GenerateLoadsForceAnalysis(Collections, an, Combination, null, plotLoads);
        }

        public static bool GenerateLoadsForPushOverMultiModalAnalysis(Collections Collections,  Analysis an, int Combination,  MatrixManager.SparseMatrix Mass, 
                                                                  bool[] Ex, bool[] Ey, bool[] Ez, out MatrixManager.Vector f, out string errorLog)
        {
            errorLog = "";
            f = null;
            bool reverse = false;
            float prodScal;

            // Fo of the initial (gravity) analysis state becomes the reference force that the
            // pattern is scaled to below. It stays 0 when that analysis or its combination state
            // does not exist.
            AnalysisState anSt = an.States[Combination];
            anSt.Fo = 0;
            if (Collections.Analyses.ContainsKey(an.InitialAnalysisKey))
            {
                Analysis analysis = Collections.Analyses[an.InitialAnalysisKey];
                if (analysis.States.ContainsKey(an.InitialCombinationAnalysisKey))
                {
                    anSt.Fo = analysis.States[an.InitialCombinationAnalysisKey].Fo;
                }
            }

            // If the configured modal analysis key is missing, the first executed modal analysis
            // is adopted and written back into the analysis settings. If none has been executed,
            // the key stays invalid and the indexer below throws.
            if (!Collections.Analyses.ContainsKey(an.PushModal_ModalAnalysisKey))
            {
                var lst = Collections.GetModalAnalysesExecuted();
                if (lst.Count > 0)
                {
                    an.PushModal_ModalAnalysisKey = lst.First().Key;
                }
            }

            // Modal results are read from state 1 only, and Step holds the number of modes
            // computed.
            AnalysisState anStModal = Collections.Analyses[an.PushModal_ModalAnalysisKey].States[1];


            bool isModalCompleted = false;
            switch (anStModal.State)
            {
                // An interrupted modal run counts as usable, as long as it produced at least one
                // mode (Step > 0).
                case AnalysisStateEnum.ExecutedCompleted:
                case AnalysisStateEnum.ExecutedNotCompleted:
                    isModalCompleted = true;
                    break;
            }

            if (!isModalCompleted ||anStModal.Step == 0)
            {
                errorLog = "Unable to apply loads because analysis " + Collections.Analyses[an.PushModal_ModalAnalysisKey].Name + " not executed and completed";
                // Failure paths return true with errorLog set and f left null. The success path
                // returns false.
                return true;
            }

            Vector3 U = an.GetDirection();

            Analysis anModal = Collections.Analyses[an.PushModal_ModalAnalysisKey];
            int countModes = anModal.States[1].Step;
            List<int> ModesList = null;
            float massPerc = 0;
            Objects.ElementStates.ModalValues mv;
            Vector3 gamma;

            switch (an.PushModal_Type)
            {
                case PushModalTypeEnum.Single:
                    // Mode numbers are 1-based, so a requested mode above the computed count
                    // cannot be read.
                    if (an.PushModal_SingleMode > countModes)
                    {
                        errorLog = "Unable to set load force vector because the analysis named " + Collections.Analyses[an.PushModal_ModalAnalysisKey].Name + " has not results about the required vibration mode " + an.PushModal_SingleMode.ToString() + "^. ";
                        errorLog += "For more info look at the analysis definition window.";
                        return true;
                    }
                    countModes = 1;
                    ModesList = new List<int>() { an.PushModal_SingleMode };

                    for (int imode = 0; imode < countModes; imode++)
                    {
                        DBModelManager.dbOutputManager.GetModalValues(anModal.Key, ModesList[imode], out mv);
                        gamma = mv.GetMassPercAsVector3();
                        massPerc += Math.Abs(Vector3.Dot(U, gamma));
                    }
                    an.PushModalMass = massPerc;

                    break;
                case PushModalTypeEnum.Mass:
                    // The settings list is rebuilt whenever its size no longer matches the number
                    // of computed modes. Otherwise only the flags are reset, so that the loop
                    // below re-marks the modes actually used.
                    if (an.PushModalSettings.Count != countModes)
                    {
                        an.PushModalSettings = new SortedList<int, PushModalSet>();
                        for (int imode = 1; imode <= countModes; imode++)
                        {
                            an.PushModalSettings.Add(imode, new PushModalSet() { AnalysisKey = an.Key, Mode = imode, State = false });
                        }
                    }
                    else
                    {
                        for (int imode = 1; imode <= countModes; imode++)
                        {
                            an.PushModalSettings[imode].State = false;
                        }
                    }

                    ModesList = new List<int>();
                    for (int imode = 1; imode <= countModes; imode++)
                    {

                        DBModelManager.dbOutputManager.GetModalValues(anModal.Key, imode, out mv);
                        gamma = mv.GetMassPercAsVector3();
                        massPerc += Math.Abs(Vector3.Dot(U, gamma));
                        an.PushModalSettings[imode].State = true;
                        ModesList.Add(imode);
                        // Modes are added in order until the accumulated participating mass along
                        // U exceeds the minimum. The mode that crosses the threshold is included.
                        if (massPerc > an.PushModalMassMin)
                            break;
                    }
                    an.PushModalMass = massPerc;

                    countModes = ModesList.Count;
                    // Reaching this point means even all computed modes did not exceed
                    // PushModalMassMin. A total exactly equal to the minimum passes this check
                    // without having triggered the break above.
                    if (massPerc < an.PushModalMassMin)
                    {
                        errorLog = "The modal mass partecipating ratio which is taken into account (mass = " + massPerc.ToString() + ") is lower than min value (" + an.PushModalMassMin.ToString() + " ) in the modal load combination. Please increase the number of eigen modes in the modal analysis.";
                        return true;
                    }

                    break;
                case PushModalTypeEnum.Custom:
                    // Manual mode selection is limited to modes that were both computed and have a
                    // settings entry. The keys are assumed to run 1..n without gaps.
                    countModes = Math.Min(countModes, an.PushModalSettings.Count);
                    ModesList = new List<int>();
                    for (int imode = 1; imode <= countModes; imode++)
                    {
                        if (an.PushModalSettings[imode].State)
                            ModesList.Add(imode);
                    }
                    countModes = ModesList.Count;
                    for (int imode = 0; imode < countModes; imode++)
                    {
                        DBModelManager.dbOutputManager.GetModalValues(anModal.Key, ModesList[imode], out mv);
                        gamma = mv.GetMassPercAsVector3();
                        massPerc += Math.Abs(Vector3.Dot(U, gamma));
                    }

                    an.PushModalMass = massPerc;
                    break;
            }
            // For the single-mode and automatic types, countModes is at least 1 once the checks
            // above pass. The manual type can end up here with no mode selected.
            if (countModes == 0)
            {
                errorLog = "Unable to apply loads because no eigenmodes are taken into account in the modal load combination";
                return true;
            }

            Objects.ElementStates.ModalValues[] modalValues = new Objects.ElementStates.ModalValues[countModes];
            Vector[] modalShapes = new Vector[countModes];
            double[] D = new double[countModes];
            double[] Gamma = new double[countModes];
            double Xi = Collections.ModelProperty.BuildingInfo.Damping;

            int sz;

            for (int imode = 0; imode < countModes; imode++)
            {
                DBModelManager.dbOutputManager.GetModalValues(anModal.Key, ModesList[imode], out modalValues[imode]);
                DBModelManager.dbOutputManager.GetModalShape(anModal.Key, ModesList[imode], out modalShapes[imode]);

                // The participation factor along the analysis direction is the direction-weighted
                // sum of the per-axis Γ values. D is the spectral value at the mode's period,
                // taken from the chosen response spectrum.
                Gamma[imode] = modalValues[imode].Gammax * an.DirX + modalValues[imode].Gammay * an.DirY + modalValues[imode].Gammaz * an.DirZ;
                D[imode] = Collections.SpectralResponses[an.PushModal_Spectrum].D((float)modalValues[imode].Tn);
            }

            // All mode shapes are assumed to share the length of the first one. Ex, Ey, Ez and
            // Mass must also have at least sz entries.
            sz = modalShapes[0].sz;

            Vector3 U_global;

            // With a single mode the load pattern is just that mode shape. Spectrum, participation
            // factor and mass are not applied because the vector is normalized and rescaled
            // afterwards anyway.
            if (countModes == 1)
            {
                f = new Vector(sz);
                f.addVector(0, modalShapes[0], 1);
            }
            else
            {
                ModalCombinationRuleEnum rule = an.ModalCombinationRule;

                // Accumulates, per DOF, the double sum over modes i and j of
                // fij·(D_i·Γ_i·φ_i)·(D_j·Γ_j·φ_j). This is the modal-combination estimate of the
                // squared response, built with the rule chosen for the analysis.
                Vector M = new Vector(sz);
                double fij;

                for (int i = 0; i < countModes; i++)
                {
                    for (int j = 0; j < countModes; j++)
                    {
                        fij = ComputeCombinationFactor(rule, modalValues[i].Wn, modalValues[j].Wn, Xi);

                        for (int c = 0; c < sz; c++)
                        {
                            M.Add(c, fij * (D[i] * Gamma[i] * modalShapes[i].Get(c)) * (D[j] * Gamma[j] * modalShapes[j].Get(c)));
                        }
                    }
                }

                U_global = new Vector3();
                f = new Vector(sz);

                double num, den, buffer;
                Vector M_x_PhiN;
                // For each mode c the contribution is M·φ_c scaled by (φ_c·Mcomb)(Σ U-projected
                // M·φ_c)/(φ_cᵀMφ_c)². The denominator guard sets the contribution to zero for a
                // mode whose generalized mass is zero.
                for (int c = 0; c < countModes; c++)
                {
                    num = 0;
                    den = 0;
                    buffer = 0;
                    M_x_PhiN = Mass.MultiplyVector(modalShapes[c]);

                    for (int i = 0; i < sz; i++)
                    {
                        num += modalShapes[c].Get(i) * M.Get(i);
                        den += modalShapes[c].Get(i) * M_x_PhiN.Get(i);

                        if (Ex[i]) U_global = Vector3.UnitX;
                        else if (Ey[i]) U_global = Vector3.UnitY;
                        else if (Ez[i]) U_global = Vector3.UnitZ;
                        else U_global = Vector3.Zero;

                        Vector3.Dot(ref U, ref U_global, out prodScal);

                        buffer += prodScal * M_x_PhiN.Get(i);
                    }

                    if (den != 0)
                        fij = (num * buffer) / (den * den);
                    else
                        fij = 0;

                    // The first argument of addVector is 1 here and 0 in the single-mode branch;
                    // its meaning is not visible from this file.
                    f.addVector(1, M_x_PhiN, fij);
                }
            }

            // Normalization makes the modal pattern scale-free; its absolute size is restored
            // below from anSt.Fo.
            f.Normalize();

            // Projects every DOF component of f onto the push direction U. Ex/Ey/Ez mark which
            // global axis each DOF belongs to, and a DOF flagged in none of them, such as a
            // rotation, contributes zero.
            float sumProd = 0;
            for (int i = 0; i < f.sz; i++)
            {
                if (Ex[i]) U_global = Vector3.UnitX;
                else if (Ey[i]) U_global = Vector3.UnitY;
                else if (Ez[i]) U_global = Vector3.UnitZ;
                else U_global = Vector3.Zero;

                U_global *= (float)f[i];

                Vector3.Dot(ref U, ref U_global, out prodScal);
                sumProd += prodScal;
            }

            // Scales the unit-norm pattern so that its projection on the push direction equals the
            // reference force Fo taken from the initial analysis. If that projection sum is zero
            // the division yields infinities or NaN, and if Fo is zero the whole vector becomes
            // zero.
            f = f * (anSt.Fo / sumProd);
            int[] PushMapper = ModelManagement.ComputationalElementsOperations.ModelPointOperations.GetDofsForSettingLoadVector(Collections, an, f);
            sumProd = 0;
            // Second pass over only the DOFs that GetDofsForSettingLoadVector maps to the load
            // vector (entries of -1 are skipped). It sums the signs of the pattern along the push
            // direction so the overall sense can be decided by a majority vote rather than by
            // magnitudes.
            foreach (int i in PushMapper.Where(x => x != -1))
            {
                if (Ex[i]) U_global = Vector3.UnitX;
                else if (Ey[i]) U_global = Vector3.UnitY;
                else if (Ez[i]) U_global = Vector3.UnitZ;
                else U_global = Vector3.Zero;

                U_global *= Math.Sign(f[i]);

                Vector3.Dot(ref U, ref U_global, out prodScal);
                sumProd += prodScal;
            }

            // When most loaded DOFs point against the push direction, the whole pattern is flipped
            // so the push acts along U. The reverse flag that is returned stays false regardless.
            if (sumProd < 0)
                f = f * -1;

            return reverse;
        }

        /// <summary>
        /// Correlation coefficient between modes i and j. Under SRSS only identical frequencies
        /// correlate, which in practice means the diagonal. CQC uses r = ωi/ωj together with the
        /// damping ratio Xi.
        /// </summary>
        private static double ComputeCombinationFactor(ModalCombinationRuleEnum ModalCombinationRule, double Wn_i, double Wn_j, double Xi)
        {
            switch (ModalCombinationRule)
            {
                case ModalCombinationRuleEnum.SRSS:
                    // Exact floating-point comparison. Two distinct modes whose frequencies happen
                    // to be identical are also counted as correlated.
                    if (Wn_i == Wn_j)
                        return 1;
                    else
                        return 0;

                case ModalCombinationRuleEnum.CQC:
                default:
                    // Example of CQC: with Xi = 0.05 and r = 1 the formula gives 8·0.0025·2·1 / (0
                    // + 4·0.0025·1·4) = 0.04/0.04 = 1, so a mode is fully correlated with itself.
                    // A value of Wn_j equal to 0 makes r infinite.
                    double r = Wn_i / Wn_j;

                    return 8 * Xi * Xi * (1 + r) * Math.Pow(r, 1.5) / (Math.Pow(1 - r * r, 2) + 4 * Xi * Xi * r * Math.Pow(1 + r, 2));
            }
        }

        /// <summary>
        /// Always returns 0 and is never called in this file; spectral displacements come from
        /// SpectralResponses[...].D instead.
        /// </summary>
        private static double ComputeSpectrumD(double T, double Xi)
        {

            return 0;
        }

        /// <summary>
        /// Rebuilds the load vectors of all element types for one analysis and combination state
        /// (subKey). Every element's P is cleared before loads are added again, so repeated calls
        /// do not accumulate. The sum of all applied forces is collected in Fo and stored as
        /// AnSt.Fo. It returns false when the loads are generated, and true when the combination
        /// is missing or an exception aborts the remaining sections, which is logged.
        /// </summary>
        public static bool GenerateLoadsForceAnalysis(Collections Collections, Analysis an, int subKey, float? Xdyn, bool plotLoads)
        {
            int IdLoadCombination;
            AnalysisState AnSt;
            Vector3 Fo = new Vector3(), Direction = new Vector3(0, 0, -1), HdirAnalysis;
            bool is_seismic;

            try
            {

                IdLoadCombination = an.LoadCombinationKey;
                // An unknown combination means the analysis has no loads, so every load vector is
                // zeroed and the method returns true.
                if (!Collections.LoadCombinations.ContainsKey(IdLoadCombination))
                {
                    foreach (ComputationalElement e in Collections.GetComputationalElements())
                    {
                        if (e.P != null)
                            for (int j = 0; j < e.P.Length; j++)
                                e.P[j] = 0;
                    }

                    return true;
                }

                AnSt = an.States[subKey];
                AnSt.Fo = 0;
                if (an.AnalysisTypeEnum == TypeAnalysisEnum.Modal || an.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear)
                {
                    // This solver forces seismic mode with a (1,1,1) direction, so
                    // direction-dependent loads are produced in all three axes.
                    if (UtilityLibrary.Software.IsHistraSolver())
                    {
                        is_seismic = true;
                        an.IsSeismic = is_seismic;
                        HdirAnalysis = new Vector3(1, 1, 1);
                    }
                    else
                    {
                        is_seismic = an.IsSeismic;
                        HdirAnalysis = new Vector3((float)an.DirX, (float)an.DirY, (float)an.DirZ);
                    }
                }
                else
                {
                    is_seismic = an.IsSeismic;
                    HdirAnalysis = new Vector3((float)an.DirX, (float)an.DirY, (float)an.DirZ);
                }

                SortedList<int, LoadCombination> LoadCombinations = null;
                SortedList<int, LoadCondition> LoadConditions = null;
                SortedList<int, LoadTemplate> LoadTemplates = null;

                LoadTemplates = new SortedList<int, LoadTemplate>();

                // Only templates whose purpose falls in the load-combination group are passed on
                // to the element load routines.
                foreach (KeyValuePair<int, TemplateBase> tb in Collections.Templates)
                {
                    if (PurposeTypeManager.SamePurposeTypeGroup(
                         UtilityLibrary.Tipi.PurposeTypeEnum.LoadCombination, tb.Value.PurposeType))
                        LoadTemplates.Add(tb.Key, (LoadTemplate)tb.Value);
                }
                LoadCombinations = Collections.LoadCombinations;
                LoadConditions = Collections.LoadConditions;
                // Checks the load elements once before the per-element loops look them up.
                LoadElementOperations.CheckLoadElements(Collections);

                LoadCombination LC = LoadCombinations[IdLoadCombination];

                CombinationCoefficientData cmbCoeffGravity = GetCombCoeffGravity(Collections, an, subKey, true);
                if (cmbCoeffGravity == null)
                    cmbCoeffGravity = new CombinationCoefficientData(TypeDataEnum.Undefined, 0, TypeDataEnum.Undefined);

                int i;
                double Np = 0.0;
                int count;
                Objects.Element Gload;

                #region Quad

                count = Collections.Quads.Count;


                List<AreaLoadElement> listArea;
                List<VaultLoadElement> listVault;
                List<LineLoadElement> listLine;
                List<PointLoadElement> listPoint;

                if (count > 0)
                {
                    LogAnalysisEvent_RaiseEvent("GenerateLoadsForAnalysis: Quad");
                    ProgressAnalysisEvent_RaiseEvent(0);
                    foreach (Quad Q in Collections.Quads.Collection.Values)
                    {
                        // The first 7 load components of a quad are cleared. Other element types
                        // clear 6, and frames clear 12.
                        lock (Q.P) Array.Clear(Q.P, 0, 7);

                        if (cmbCoeffGravity.Value != 0)
                        { //compute aslo the selfweight
                            // Quads use the vertical -Z direction for self-weight unless the
                            // analysis is seismic, in which case they use the analysis direction.
                            // Vertices, fibers, frames, slabs and solids always use HdirAnalysis
                            // instead.
                            Gload = Q.ComputeSelfWeightLoad((is_seismic ? HdirAnalysis : Direction) * (float)cmbCoeffGravity.Value); //we use load selfweight with template gravity

                            if (Gload != null)
                                ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                            Gload = null;
                        }

                        // Loads placed on the parent geometry (cell, vault or panel) are
                        // distributed onto this quad first. Loads placed directly on the quad are
                        // added after the switch.
                        switch (Q.ParentTypeElement)
                        {
                            case ElementTypeEnum.Cell:
                            case ElementTypeEnum.CellStairs:
                            case ElementTypeEnum.CellPlatform:
                            case ElementTypeEnum.CellWinder:
                            case ElementTypeEnum.CellRamp:


                                Element el1 = Collections.TryGetElement(Q.ParentKey, Q.ParentTypeElement);
                                if (el1 != null)
                                {
                                    listVault = LoadElementOperations.GetVaultLoadElements(Collections, el1);

                                    for (int g = 0; g < listVault.Count; g++)
                                    {
                                        Gload = Q.ComputeVaultLoad(
                                                             el1,
                                                             listVault[g],
                                                             an,
                                                             IdLoadCombination,
                                                             subKey,
                                                             LoadCombinations,
                                                             LoadConditions,
                                                             LoadTemplates,
                                                             is_seismic, HdirAnalysis);
                                        if (Gload !=
                                           null)
                                        {
                                            ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);

                                        }
                                    }

                                    listArea = LoadElementOperations.GetAreaLoadElements(Collections, el1);

                                    if (listArea != null)
                                    {
                                        for (int r = 0; r < listArea.Count; r++)
                                        {
                                            Gload =
                                                    Q.ComputeAreaLoad(
                                                        el1,
                                                        listArea[r],
                                                        an,
                                                        IdLoadCombination,
                                                        subKey,
                                                        LoadCombinations,
                                                        LoadConditions,
                                                        LoadTemplates,
                                                        is_seismic, HdirAnalysis);
                                            if (Gload != null)
                                            {
                                                ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                            }
                                        }


                                    }
                                }
                                break;
                            case ElementTypeEnum.Arch:
                                Arch Arc = Collections.Archs.Get(Q.ParentKey).GetAs<Arch>();
                                // A vault whose quads lie in a vertical plane is loaded through
                                // ArchOperations, which receives the combination object LC. The
                                // other vaults use the quad's own routines.
                                if (Arc.IsQuadPlaneVertical)
                                {

                                    listVault = LoadElementOperations.GetVaultLoadElements(Collections, Arc);
                                    for (int k = 0; k < listVault.Count; k++)
                                    {
                                        Element Gl = GeometryElementsOperations.ArchOperations.ComputeVaultLoad(ref Collections,
                                                                               Arc,
                                                                               Q,
                                                                               listVault[k],
                                                                               an,
                                                                               LC,
                                                                               subKey,
                                                                               HdirAnalysis,
                                                                               LoadCombinations,
                                                                               LoadConditions,
                                                                               LoadTemplates);

                                        if (Gl != null)
                                        {
                                            ModelLoadOperations.ComputeLocalNodalForce(Collections, Gl.GetAs<StaticLoad>(), ref Fo);
                                        }
                                    }

                                    listArea = LoadElementOperations.GetAreaLoadElements(Collections, Arc);
                                    if (listArea != null)
                                    {
                                        for (int j = 0; j < listArea.Count; j++)
                                        {
                                            Gload = GeometryElementsOperations.ArchOperations.ComputeAreaLoad(ref Collections,
                                                                                        Arc,
                                                                                        Q,
                                                                                        listArea[j],
                                                                                        an,
                                                                                        LC,
                                                                                        subKey,
                                                                                        HdirAnalysis,
                                                                                        LoadCombinations,
                                                                                        LoadConditions,
                                                                                        LoadTemplates);

                                            if (Gload != null)
                                            {
                                                ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    listVault = LoadElementOperations.GetVaultLoadElements(Collections, Arc);

                                    for (int i1 = 0; i1 < listVault.Count; i1++)
                                    {
                                        Gload = Q.ComputeVaultLoad(
                                                 Arc, //as vault in arch
                                                 listVault[i1],
                                                 an,
                                                 IdLoadCombination,
                                                 subKey,
                                                 LoadCombinations,
                                                 LoadConditions,
                                                 LoadTemplates, is_seismic, HdirAnalysis);
                                        if (Gload != null)
                                        {
                                            ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                        }
                                    }

                                    listArea = LoadElementOperations.GetAreaLoadElements(Collections, Arc);
                                    if (listArea != null)
                                    {
                                        for (int j = 0; j < listArea.Count; j++)
                                        {
                                            Gload = Q.ComputeAreaLoad(
                                                Arc, //as vault in arch
                                                listArea[j],
                                                an,
                                                IdLoadCombination,
                                                subKey,
                                                LoadCombinations,
                                                LoadConditions,
                                                LoadTemplates,
                                                is_seismic, HdirAnalysis);
                                            if (Gload != null)
                                            {
                                                ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                            }
                                        }
                                    }
                                }
                                break;
                            case ElementTypeEnum.GeometryPanel:
                                {
                                    Element el = Collections.TryGetElement(Q.ParentKey, Q.ParentTypeElement);

                                    if (el != null)
                                    {
                                        listArea = LoadElementOperations.GetAreaLoadElements(Collections, el);
                                        if (listArea != null)
                                        {
                                            for (int i1 = 0; i1 < listArea.Count; i1++)
                                            {
                                                Gload =
                                                      Q.ComputeAreaLoad(
                                                          listArea[i1].IdLoadTemplate,
                                                          an,
                                                          IdLoadCombination,
                                                          subKey,
                                                          HdirAnalysis,
                                                          is_seismic,
                                                          LoadCombinations,
                                                          LoadConditions,
                                                          LoadTemplates);
                                                if (Gload != null)
                                                {
                                                    ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                                }
                                            }
                                        }

                                        listLine = LoadElementOperations.GetLineLoadElements(Collections, el);
                                        if (listLine != null)
                                        {
                                            for (int i1 = 0; i1 < listLine.Count; i1++)
                                            {
                                                Gload =
                                                      Q.ComputeLineLoadFromGeometryPanel(
                                                      listLine[i1].IdLoadTemplate,
                                                      listLine[i1].Points,
                                                      an,
                                                      IdLoadCombination,
                                                      subKey,
                                                      HdirAnalysis,
                                                      is_seismic,
                                                      LoadCombinations,
                                                      LoadConditions,
                                                      LoadTemplates);
                                                if (Gload != null)
                                                {
                                                    ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                                }
                                            }
                                        }
                                    }
                                }


                                break;
                        }
                        listVault = LoadElementOperations.GetVaultLoadElements(Collections, Q);
                        for (int j = 0; j < listVault.Count; j++)
                        {
                            Gload = Q.ComputeVaultLoad(
                                                  Q, //as vault in quad
                                                 listVault[j],
                                                 an,
                                                 IdLoadCombination,
                                                 subKey,
                                                 LoadCombinations,
                                                 LoadConditions,
                                                 LoadTemplates,
                                                 is_seismic, HdirAnalysis);
                            if (Gload != null)
                            {
                                ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                            }
                        }
                        listArea = LoadElementOperations.GetAreaLoadElements(Collections, Q);
                        if (listArea != null)
                        {
                            for (i = 0; i < listArea.Count; i++)
                            {
                                Gload = Q.ComputeAreaLoad(
                                                      listArea[i].IdLoadTemplate,
                                                      an,
                                                      IdLoadCombination,
                                                      subKey,
                                                      HdirAnalysis,
                                                      is_seismic,
                                                      LoadCombinations,
                                                      LoadConditions,
                                                      LoadTemplates);
                                if (Gload != null)
                                {
                                    ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                }
                                Gload = null;
                            }
                        }

                        listLine = LoadElementOperations.GetLineLoadElements(Collections, Q);
                        if (listLine != null)
                        {
                            for (i = 0; i < listLine.Count; i++)
                            {
                                Gload = Q.ComputeLineLoad(
                                                      listLine[i].IdLoadTemplate,
                                                      listLine[i].Points,
                                                      an,
                                                      LC,
                                                      subKey,
                                                      HdirAnalysis,
                                                      is_seismic,
                                                      LoadCombinations,
                                                      LoadConditions,
                                                      LoadTemplates);
                                if (Gload != null)
                                {
                                    ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                }
                                Gload = null;
                            }
                        }
                        listPoint = LoadElementOperations.GetPointLoadElements(Collections, Q);

                        if (listPoint != null)
                        {
                            for (i = 0; i < listPoint.Count; i++)
                            {
                                Gload = Q.ComputePointLoad(
                                                      listPoint[i].IdLoadTemplate,
                                                      listPoint[i].Point,
                                                      an,
                                                      IdLoadCombination,
                                                      subKey,
                                                      HdirAnalysis,
                                                      is_seismic,
                                                      LoadCombinations,
                                                      LoadConditions,
                                                      LoadTemplates);
                                if (Gload != null)
                                {
                                    ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                }
                                Gload = null;
                            }
                        }

                        // Progress is reported per section from 0 to 100 and restarts at 0 in each
                        // region. Np is not reset before the quad loop, which relies on its
                        // initial value of 0.
                        ProgressAnalysisEvent_RaiseEvent((int)((++Np / count) * 100));
                    }
                }
                #endregion

                #region bridges
                // Vehicle point loads and staircase loads on bridges go straight to their target
                // elements; Xdyn and plotLoads are passed to the vehicle computation.
                if (Collections.Bridges.Count > 0)
                {
                    List<Element> pointLoadElList = ModelManagement.GeometryElementsOperations.BridgeOperations.ComputePointLoadVehichle(Collections, an, IdLoadCombination, subKey, HdirAnalysis, is_seismic, LoadCombinations, LoadConditions, Xdyn, plotLoads);
                    foreach (Element el in pointLoadElList)
                    {
                        ModelLoadOperations.ComputeLocalNodalForce(Collections, el.GetAs<StaticLoad>(), ref Fo);
                    }

                    List<Element> staircaseElList = Quad.ComputeLoadBridge(an, IdLoadCombination, subKey, HdirAnalysis, is_seismic, LoadCombinations, LoadConditions, LoadTemplates, Xdyn);
                    foreach (Element el in staircaseElList)
                    {
                        ModelLoadOperations.ComputeLocalNodalForce(Collections, el.GetAs<StaticLoad>(), ref Fo);
                    }
                }
                #endregion

                #region Vertex computation
                Np = 0;
                count = Collections.Vertices.Count;
                if (count > 0)
                {
                    LogAnalysisEvent_RaiseEvent("GenerateLoadsForAnalysis: Vertexes");
                    ProgressAnalysisEvent_RaiseEvent(0);
                    foreach (Vertex Q in Collections.Vertices.Collection.Values)
                    {
                        lock (Q.P) Array.Clear(Q.P, 0, 6);

                        List<Node> Ns = Q.getNodes(null);
                        if (cmbCoeffGravity.Value != 0)
                        { //compute aslo the selfweight
                            Gload = Q.ComputeSelfWeightLoad(HdirAnalysis * (float)cmbCoeffGravity.Value); //we use load selfweight with template gravity
                            if (Gload != null)
                                ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                            Gload = null;
                        }
                        switch (Q.ParentTypeElement)
                        {
                            case ElementTypeEnum.Cell:
                            case ElementTypeEnum.CellRamp:
                            case ElementTypeEnum.CellStairs:
                            case ElementTypeEnum.CellPlatform:
                            case ElementTypeEnum.CellWinder:
                             
                                Element el1 = Collections.TryGetElement(Q.ParentKey, Q.ParentTypeElement);
                                if (el1 != null)
                                {
                                    listVault = LoadElementOperations.GetVaultLoadElements(Collections, el1);
                                    for (int g = 0; g < listVault.Count; g++)
                                    {
                                        Gload = Q.ComputeVaultLoad(
                                                         el1,
                                                         listVault[g],
                                                         an,
                                                         IdLoadCombination,
                                                         subKey,
                                                         LoadCombinations,
                                                         LoadConditions,
                                                         LoadTemplates,
                                                         is_seismic, HdirAnalysis);
                                        if (Gload !=
                                           null)
                                        {
                                            ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);

                                        }
                                    }

                                    listArea = LoadElementOperations.GetAreaLoadElements(Collections, el1);
                                    if (listArea != null)
                                    {
                                        for (int r = 0; r < listArea.Count; r++)
                                        {
                                            Gload =
                                                    Q.ComputeAreaLoad(
                                                        el1,
                                                        listArea[r],
                                                        an,
                                                        IdLoadCombination,
                                                        subKey,
                                                        LoadCombinations,
                                                        LoadConditions,
                                                        LoadTemplates,
                                                        is_seismic, HdirAnalysis);
                                            if (Gload != null)
                                            {
                                                ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                            }
                                        }
                                    }

                                    listLine = LoadElementOperations.GetLineLoadElements(Collections, el1);
                                    if (listLine != null)
                                    {
                                        for (int r = 0; r < listLine.Count; r++)
                                        {
                                            // This call and the panel line loads below pass
                                            // an.IsSeismic rather than the local is_seismic. They
                                            // differ when the solver check above forced seismic
                                            // mode on.
                                            Gload =
                                                    Q.ComputeLineLoad(
                                                        listLine[r].IdLoadTemplate,
                                                        listLine[r].Points,
                                                        Ns,
                                                        an,
                                                        IdLoadCombination,
                                                        subKey,
                                                        LoadCombinations,
                                                        LoadConditions,
                                                        LoadTemplates,
                                                        an.IsSeismic,
                                                        HdirAnalysis);
                                            if (Gload != null)
                                            {
                                                ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                            }
                                        }
                                    }
                                }
                                break;
                            case ElementTypeEnum.Arch:
                                Arch Arc = Collections.Archs.Get(Q.ParentKey).GetAs<Arch>();
                                if (Arc.IsQuadPlaneVertical)
                                {

                                    listVault = LoadElementOperations.GetVaultLoadElements(Collections, Arc);
                                    for (int k = 0; k < listVault.Count; k++)
                                    {
                                        Element Gl = GeometryElementsOperations.ArchOperations.ComputeVaultLoad(
                                                                               ref Collections,
                                                                               Arc,
                                                                               Q,
                                                                               listVault[k],
                                                                               an,
                                                                               LC,
                                                                               subKey,
                                                                               HdirAnalysis,
                                                                               LoadCombinations,
                                                                               LoadConditions,
                                                                               LoadTemplates);

                                        if (Gl != null)
                                        {
                                            ModelLoadOperations.ComputeLocalNodalForce(Collections, Gl.GetAs<StaticLoad>(), ref Fo);
                                        }
                                    }

                                    listArea = LoadElementOperations.GetAreaLoadElements(Collections, Arc);
                                    if (listArea != null)
                                    {
                                        for (int j = 0; j < listArea.Count; j++)
                                        {
                                            Gload = GeometryElementsOperations.ArchOperations.ComputeAreaLoad(
                                                                                        ref Collections,
                                                                                        Arc,
                                                                                        Q,
                                                                                        listArea[j],
                                                                                        an,
                                                                                        LC,
                                                                                        subKey,
                                                                                        HdirAnalysis,
                                                                                        LoadCombinations,
                                                                                        LoadConditions,
                                                                                        LoadTemplates);

                                            if (Gload != null)
                                            {
                                                ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    listVault = LoadElementOperations.GetVaultLoadElements(Collections, Arc);

                                    for (int i1 = 0; i1 < listVault.Count; i1++)
                                    {
                                        Gload = Q.ComputeVaultLoad(
                                                 Arc, //as vault in arch
                                                 listVault[i1],
                                                 an,
                                                 IdLoadCombination,
                                                 subKey,
                                                 LoadCombinations,
                                                 LoadConditions,
                                                 LoadTemplates, is_seismic, HdirAnalysis);
                                        if (Gload != null)
                                        {
                                            ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                        }
                                    }

                                    listArea = LoadElementOperations.GetAreaLoadElements(Collections, Arc);
                                    if (listArea != null)
                                    {
                                        for (int j = 0; j < listArea.Count; j++)
                                        {
                                            Gload = Q.ComputeAreaLoad(
                                                Arc, //as vault in arch
                                                listArea[j],
                                                an,
                                                IdLoadCombination,
                                                subKey,
                                                LoadCombinations,
                                                LoadConditions,
                                                LoadTemplates,
                                                is_seismic, HdirAnalysis);
                                            if (Gload != null)
                                            {
                                                ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                            }
                                        }
                                    }
                                }
                                break;
                            case ElementTypeEnum.GeometryPanel:
                                {
                                    Element el = Collections.TryGetElement(Q.ParentKey, Q.ParentTypeElement);
                                    if (el != null)
                                    {
                                        listArea = LoadElementOperations.GetAreaLoadElements(Collections, el);

                                        if (listArea != null)
                                        {
                                            for (int i1 = 0; i1 < listArea.Count; i1++)
                                            {
                                                Gload =
                                                      Q.ComputeAreaLoad(
                                                          listArea[i1].IdLoadTemplate,
                                                          an,
                                                          IdLoadCombination,
                                                          subKey,
                                                          LoadCombinations,
                                                          LoadConditions,
                                                          LoadTemplates,
                                                          is_seismic, HdirAnalysis);
                                                if (Gload != null)
                                                {
                                                    ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                                }
                                            }
                                        }

                                        listLine = LoadElementOperations.GetLineLoadElements(Collections, el);
                                        if (listLine != null)
                                        {
                                            for (int i1 = 0; i1 < listLine.Count; i1++)
                                            {
                                                Gload =
                                                      Q.ComputeLineLoad(
                                                      listLine[i1].IdLoadTemplate,
                                                      listLine[i1].Points,
                                                      Ns,
                                                      an,
                                                      IdLoadCombination,
                                                      subKey,
                                                      LoadCombinations,
                                                      LoadConditions,
                                                      LoadTemplates, an.IsSeismic,
                                                        HdirAnalysis);
                                                if (Gload != null)
                                                {
                                                    ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                        }

                        listVault = LoadElementOperations.GetVaultLoadElements(Collections, Q);
                        for (int j = 0; j < listVault.Count; j++)
                        {
                            Gload = Q.ComputeVaultLoad(
                                                  Q, //as vault in Vertex
                                                 listVault[j],
                                                 an,
                                                 IdLoadCombination,
                                                 subKey,
                                                 LoadCombinations,
                                                 LoadConditions,
                                                 LoadTemplates,
                                                 is_seismic, HdirAnalysis);
                            if (Gload != null)
                            {
                                ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                            }
                        }
                        listArea = LoadElementOperations.GetAreaLoadElements(Collections, Q);
                        if (listArea != null)
                        {
                            for (i = 0; i < listArea.Count; i++)
                            {
                                Gload = Q.ComputeAreaLoad(
                                                      listArea[i].IdLoadTemplate,
                                                      an,
                                                      IdLoadCombination,
                                                      subKey,
                                                      LoadCombinations,
                                                      LoadConditions,
                                                      LoadTemplates,
                                                      is_seismic, HdirAnalysis);
                                if (Gload != null)
                                {
                                    ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                }
                                Gload = null;
                            }
                        }
                        listLine = LoadElementOperations.GetLineLoadElements(Collections, Q);
                        if (listLine != null)
                        {
                            for (i = 0; i < listLine.Count; i++)
                            {
                                Gload = Q.ComputeLineLoad(
                                                      listLine[i].IdLoadTemplate,
                                                      listLine[i].Points,
                                                      Ns,
                                                      an,
                                                      IdLoadCombination,
                                                      subKey,
                                                      LoadCombinations,
                                                      LoadConditions,
                                                      LoadTemplates,
                                                      is_seismic, HdirAnalysis);
                                if (Gload != null)
                                {
                                    ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                }
                                Gload = null;
                            }
                        }
                        listPoint = LoadElementOperations.GetPointLoadElements(Collections, Q);
                        if (listPoint != null)
                        {
                            for (i = 0; i < listPoint.Count; i++)
                            {
                                Gload = Q.ComputePointLoad(
                                                      listPoint[i].IdLoadTemplate,
                                                      listPoint[i].Point,
                                                      Ns,
                                                      an,
                                                      IdLoadCombination,
                                                      subKey,
                                                      LoadCombinations,
                                                      LoadConditions,
                                                      LoadTemplates,
                                                      is_seismic, HdirAnalysis);
                                if (Gload != null)
                                {
                                    ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                }
                                Gload = null;
                            }
                        }
                        Ns = null;
                        ProgressAnalysisEvent_RaiseEvent((int)((++Np / count) * 100));
                    }
                }
                #endregion

                #region Solid computation
                Np = 0;
                count = Collections.Solids.Count;
                if (count > 0)
                {
                    LogAnalysisEvent_RaiseEvent("GenerateLoadsForAnalysis: Solids");
                    ProgressAnalysisEvent_RaiseEvent(0);
                    foreach (Solid Q in Collections.Solids.Collection.Values)
                    {
                        lock (Q.P) Array.Clear(Q.P, 0, 6);

                        // Solid self-weight is computed even when the gravity coefficient is 0;
                        // the scaled direction vector is then zero.
                        Gload = ModelManagement.ComputationalElementsOperations.SolidOperations.ComputeSelfWeightLoad(Collections, Q, HdirAnalysis * (float)cmbCoeffGravity.Value);
                        if (Gload != null)
                            ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                        Gload = null;

                        ProgressAnalysisEvent_RaiseEvent((int)((++Np / count) * 100));
                    }
                }
                #endregion

                #region Fiber computation
                Np = 0;
                count = Collections.Fibers.Count;
                if (count > 0)
                {
                    LogAnalysisEvent_RaiseEvent("GenerateLoadsForAnalysis: Fibers");
                    ProgressAnalysisEvent_RaiseEvent(0);
                    foreach (Fiber Q in Collections.Fibers.Collection.Values)
                    {
                        lock (Q.P) Array.Clear(Q.P, 0, 6);

                        List<Node> Ns = Q.getNodes(null);
                        if (cmbCoeffGravity.Value != 0)
                        { //compute aslo the selfweight
                            Gload = Q.ComputeSelfWeightLoad(HdirAnalysis * (float)cmbCoeffGravity.Value); //we use load selfweight with template gravity
                            if (Gload != null)
                                ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                            Gload = null;
                        }
                        listArea = LoadElementOperations.GetAreaLoadElements(Collections, Q);
                        if (listArea != null)
                        {
                            for (i = 0; i < listArea.Count; i++)
                            {
                                Gload = Q.ComputeLoad(
                                                      listArea[i].IdLoadTemplate,
                                                      Ns,
                                                      an,
                                                      IdLoadCombination,
                                                      subKey,
                                                      HdirAnalysis,
                                                      is_seismic,
                                                      LoadCombinations,
                                                      LoadConditions,
                                                      LoadTemplates);
                                if (Gload != null)
                                {
                                    ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                }
                                Gload = null;
                            }
                        }
                        listLine = LoadElementOperations.GetLineLoadElements(Collections, Q);
                        if (listLine != null)
                        {
                            for (i = 0; i < listLine.Count; i++)
                            {
                                Gload = Q.ComputeLineLoad(
                                                      listLine[i].IdLoadTemplate,
                                                      listLine[i].Points,
                                                      Ns,
                                                      an,
                                                      LC,
                                                      subKey,
                                                      HdirAnalysis,
                                                      is_seismic,
                                                      LoadCombinations,
                                                      LoadConditions,
                                                      LoadTemplates);
                                if (Gload != null)
                                {
                                    ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                }
                                Gload = null;
                            }
                        }
                        listPoint = LoadElementOperations.GetPointLoadElements(Collections, Q);
                        if (listPoint != null)
                        {
                            for (i = 0; i < listPoint.Count; i++)
                            {
                                Gload = Q.ComputePointLoad(
                                                      listPoint[i].IdLoadTemplate,
                                                      listPoint[i].Point,
                                                      Ns,
                                                      an,
                                                      IdLoadCombination,
                                                      subKey,
                                                      HdirAnalysis,
                                                      is_seismic,
                                                      LoadCombinations,
                                                      LoadConditions,
                                                      LoadTemplates);
                                if (Gload != null)
                                {
                                    ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                }
                                Gload = null;
                            }
                        }
                        // The node list is cleared after use; here this is done only for fibers.
                        Ns.Clear();Ns = null;
                        ProgressAnalysisEvent_RaiseEvent((int)((++Np / count) * 100));
                    }
                }
                #endregion

                #region Frames computation
                Np = 0;
                count = Collections.Frames.Count;
                if (count > 0)
                {
                    LogAnalysisEvent_RaiseEvent("GenerateLoadsForAnalysis: Frame");
                    ProgressAnalysisEvent_RaiseEvent(0);
                    foreach (Frame F in Collections.Frames.Collection.Values)
                    {
                        // Besides P, a frame also carries end intensities Q*1/Q*2, which are
                        // zeroed together under the same lock.
                        lock (F.P)
                        {
                            Array.Clear(F.P, 0, 12);
                            F.Qx1 = 0;
                            F.Qx2 = 0;
                            F.Qy1 = 0;
                            F.Qy2 = 0;
                            F.Qz1 = 0;
                            F.Qz2 = 0;
                            F.Qt1 = 0;
                            F.Qt2 = 0;
                        }

                        if (cmbCoeffGravity.Value != 0)
                        {
                            Gload = ModelManagement.ComputationalElementsOperations.FrameOperations.ComputeSelfWeightLoad(F, HdirAnalysis * (float)cmbCoeffGravity.Value); //we use load selfweight with template gravity
                            if (Gload != null)
                                ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                            Gload = null;
                        }
                        listLine = LoadElementOperations.GetLineLoadElements(Collections, F);
                        if (listLine != null)
                        {
                            for (i = 0; i < listLine.Count; i++)
                            {
                                Gload = ModelManagement.ComputationalElementsOperations.FrameOperations.ComputeLineLoad(F,
                                                     listLine[i],
                                                     an,
                                                     LC,
                                                     subKey,
                                                     LoadCombinations,
                                                     LoadConditions,
                                                     LoadTemplates,
                                                     is_seismic, HdirAnalysis);
                                if (Gload != null)
                                {
                                    ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                }
                                Gload = null;
                            }
                        }
                        ProgressAnalysisEvent_RaiseEvent((int)((++Np / count) * 100));
                    }
                }
                #endregion

                #region Slabs computation

                Np = 0;
                count = Collections.Slabs.Count;

                // Slabs have no count guard, so the start of the section is logged even when the
                // model has no slabs.
                LogAnalysisEvent_RaiseEvent("GenerateLoadsForAnalysis: Slab");
                ProgressAnalysisEvent_RaiseEvent(0);
                foreach (Slab Q in Collections.Slabs.Collection.Values)
                {
                    lock (Q)
                    {
                        Q.Qx = 0;
                        Q.Qy = 0;
                        Q.Qz = 0;
                    }

                    if (cmbCoeffGravity.Value != 0)
                    {
                        Gload = Q.ComputeSelfWeightLoad(Collections, HdirAnalysis * (float)cmbCoeffGravity.Value); //we use load selfweight with template gravity
                        if (Gload != null)
                            ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                        Gload = null;
                    }

                    listArea = LoadElementOperations.GetAreaLoadElements(Collections, Q);
                    if (listArea != null)
                    {
                        for (i = 0; i < listArea.Count; i++)
                        {
                            Gload = Q.ComputeAreaLoad(Collections,
                                                         listArea[i],
                                                         an,
                                                         LC,
                                                         subKey,
                                                         HdirAnalysis,
                                                         is_seismic,
                                                         LoadCombinations,
                                                         LoadConditions,
                                                         LoadTemplates);
                            if (Gload != null)
                            {
                                ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                            }
                            Gload = null;
                        }
                    }

                    ProgressAnalysisEvent_RaiseEvent((int)((++Np / count) * 100));
                }
                #endregion

                #region NodeC computation
                Np = 0;
                count = Collections.NodeC.Count;
                if (count > 0)
                {
                    LogAnalysisEvent_RaiseEvent("GenerateLoadsForAnalysis: NodeC");
                    ProgressAnalysisEvent_RaiseEvent(0);
                    foreach (NodeC N in Collections.NodeC.Collection.Values)
                    {
                        lock (N.P) Array.Clear(N.P, 0, 6);

                        if (Collections.Nodes.Collection.ContainsKey(N.NodeKey))
                        {
                            Node n = Collections.Nodes.Get(N.NodeKey).GetAs<Node>();

                            List<PointLoadElement> listPoint2 = LoadElementOperations.GetPointLoadElements(Collections, n);
                            if (listPoint2 != null)
                            {
                                for (i = 0; i < listPoint2.Count; i++)
                                {
                                    // A point load on a constrained node is applied only in two
                                    // cases. Either master and slave are the same single Node, or
                                    // the only master is the constrained node itself. In all other
                                    // cases the load is left out, so it is not counted twice.
                                    if (N.MasterElements.Count == 1 && N.SlaveElements.Count == 1 &&
                                       N.MasterElements.First().Key == N.SlaveElements.First().Key &&
                                       N.MasterElements.First().Value == N.SlaveElements.First().Value &&
                                       N.SlaveElements.First().Value == ElementTypeEnum.Node)
                                    {
                                        //only master node is full restraint 

                                        Gload = ModelManagement.ComputationalElementsOperations.NodeCOperations.ComputePointLoad(
                                                          N,
                                                          listPoint2[i].IdLoadTemplate,
                                                          ref Collections,
                                                          an,
                                                          IdLoadCombination,
                                                          subKey,
                                                          LoadCombinations,
                                                          LoadConditions,
                                                          LoadTemplates,
                                                          is_seismic, HdirAnalysis);
                                        if (Gload != null)
                                        {
                                            ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                        }
                                        Gload = null;
                                    }
                                    else
                                        //only master node is TYPE NODE
                                        if (N.MasterElements.Count == 1 && N.MasterElements.First().Value == ElementTypeEnum.Node &&
                                            N.MasterElements.First().Key == N.NodeKey)
                                    {
                                        //only master node is full restraint 

                                        Gload = ModelManagement.ComputationalElementsOperations.NodeCOperations.ComputePointLoad(
                                                          N,
                                                          listPoint2[i].IdLoadTemplate,
                                                          ref Collections,
                                                          an,
                                                          IdLoadCombination,
                                                          subKey,
                                                          LoadCombinations,
                                                          LoadConditions,
                                                          LoadTemplates,
                                                          is_seismic, HdirAnalysis);
                                        if (Gload != null)
                                        {
                                            ModelLoadOperations.ComputeLocalNodalForce(Collections, Gload.GetAs<StaticLoad>(), ref Fo);
                                        }
                                        Gload = null;
                                    }
                                }
                            }
                        }
                        ProgressAnalysisEvent_RaiseEvent((int)((++Np / count) * 100));
                    }
                }
                #endregion

                #region Truss computation
                Np = 0;
                count = Collections.Truss.Count;
                if (count > 0)
                {
                    LogAnalysisEvent_RaiseEvent("GenerateLoadsForAnalysis: Truss");
                    ProgressAnalysisEvent_RaiseEvent(0);
                    float totalW = 0;
                    foreach (Truss t in Collections.Truss.Collection.Values)
                    {
                        if (cmbCoeffGravity.Value != 0)
                        {
                            // Truss self-weight is split half to each end constraint as a global
                            // -Z force. totalW accumulates the total but is not used afterwards.
                            float w1 = (float)-ModelManagement.ComputationalElementsOperations.TrussOperations.GetSelfWeight(t, Collections) / 2;

                            for (int s = 0; s < 2; s++)
                            {
                                totalW += w1;
                                Vector3[] V3loads = new Vector3[2] { new Vector3(0, 0, w1), new Vector3() };
                                NodeC ncLeft = Collections.NodeC[t.NodeCKeys[s]].GetAs<NodeC>();
                                StaticLoad L1 = new StaticLoad(LoadDistributionEnum.Global, ncLeft.TypeElem, ncLeft.Key, V3loads, null, null);
                                ModelLoadOperations.ComputeLocalNodalForce(Collections, L1.GetAs<StaticLoad>(), ref Fo);
                            }
                        }


                        ProgressAnalysisEvent_RaiseEvent((int)((++Np / count) * 100));
                    }
               }
                #endregion

                #region Restraint external forces
                Np = 0;
                count = Collections.Restraints.Count;

               // The shared flag is reset on every call. It becomes true only if some collapse
               // restraint's earth-pressure condition has a non-zero coefficient in this
               // combination.
               ModelLibrary.Model.GetIstance().lateralEarthPressureIsLoading = false;

                // Earth pressure on restraints is applied only in non-seismic analyses.
                if (!an.IsSeismic && count > 0)
                {
                    LogAnalysisEvent_RaiseEvent("GenerateLoadsForAnalysis: Restraint");
                    ProgressAnalysisEvent_RaiseEvent(0);
                    foreach (Restraint r in Collections.Restraints.Collection.Values)
                    {
                        if (r.Type == TypeRestraintEnum.Collapse && Collections.Templates.ContainsKey(r.MaterialKey) && Collections.Templates[r.MaterialKey] as GeotecnicalMaterial != null)
                        {
                            Element E = Collections.TryGetElement(r.ComputationalElementKey, r.ComputationalElementType);
                            if (E != null)
                            {
                                GeotecnicalMaterial gm = Collections.Templates[r.MaterialKey] as GeotecnicalMaterial;

                                float coeff = 0;
                                LoadCondition lc = null;
                                int LCKey = r.LoadConditionKey;

                                if (LoadConditions.ContainsKey(LCKey))
                                {
                                    lc = LoadConditions[LCKey];
                                    coeff = (float)LoadTemplateManager.GetCoefficient(LC, subKey, lc, null);
                                    ModelLibrary.Model.GetIstance().lateralEarthPressureIsLoading |= (coeff != 0);
                                }


                                // Resting earth pressure at each restraint node is Ko·γ·h·t·coeff,
                                // where h is the depth below ground level Zg. Example: Ko = 0.5, γ
                                // = 18, h = 2, t = 0.3 and coeff = 1 give 5.4. A node above Zg has
                                // negative h.
                                if(coeff!=0)
                                {
                                Vector3[] RestraintPoints = GeometryElementsOperations.NodeOperations.getVector3(Collections, r.NodeKeys);
                                Vector3[] NodePoints = GeometryElementsOperations.NodeOperations.getVector3(Collections, E.GetNodeKeysList());
                                int i1 = Array.IndexOf(E.GetNodeKeysList(), r.NodeKeys[0]);
                                int i2 = Array.IndexOf(E.GetNodeKeysList(), r.NodeKeys[1]);

                                double Ko = gm.GetKo();
                                float zg = r.Zg;//NSL
                                double gamma = gm.GetGamma();

                                float h1 = zg - RestraintPoints[0].Z;
                                float h2 = zg - RestraintPoints[1].Z;

                                float F1 = 0, F2 = 0;

                                // If a restraint node is not one of the element's nodes, the
                                // element node within ToleranceNode of it is used instead, so that
                                // the thickness can be looked up.
                                if (i1 < 0) //to force to use the nearest node in the element
                                {
                                    Node B = E.getNodes(null).Where(o => (o.Point - RestraintPoints[0]).Length() < UtilityLibrary.Matematics.Operations.ToleranceNode).FirstOrDefault();
                                    if (B != null)
                                        i1 = Array.IndexOf(E.GetNodeKeysList(), B.Key);
                                }
                                if (i2 < 0)  //to force to use the nearest node in the element
                                {
                                    Node B = E.getNodes(null).Where(o => (o.Point - RestraintPoints[1]).Length() < UtilityLibrary.Matematics.Operations.ToleranceNode).FirstOrDefault();

                                    if (B != null)
                                        i2 = Array.IndexOf(E.GetNodeKeysList(), B.Key);
                                }
                                // An index that is still -1 throws here. The error is logged, and
                                // the load is then applied with F1 and F2 left at 0.
                                try
                                {
                                    F1 = (float)(Ko * gamma * h1 * E.GetThickness()[i1]) * coeff;
                                    F2 = (float)(Ko * gamma * h2 * E.GetThickness()[i2]) * (float)coeff;
                                }
                                catch (Exception err)
                                {
                                    EventLoggerAndDebug.Logger.Log(err,"Error 1485 in ModelLoadOperations", EventLoggerAndDebug.DebugLevel.Error);
                                }

                                // The earth pressure acts along the restraint's E2 axis, at the
                                // two restraint points.
                                Vector3[] Forces = new Vector3[2] { F1 * r.ReferenceSystemE2, F2 * r.ReferenceSystemE2 };
                                Vector3[] Points = RestraintPoints;


                                StaticLoad SL = new StaticLoad(LoadDistributionEnum.GlobalAligned, r.ComputationalElementType, r.ComputationalElementKey, Forces, null, Points);
                                ModelLoadOperations.ComputeLocalNodalForce(Collections, SL, ref Fo);
                                }
                            }
                        }
                        ProgressAnalysisEvent_RaiseEvent((int)((++Np / count) * 100));
                    }
                }
                #endregion

                #region Interface thrust due to a geometric pannel
                Np = 0;
                count = Collections.Interfaces.Count;
                if (count > 0)
                {
                    LogAnalysisEvent_RaiseEvent("GenerateLoadsForAnalysis: Interface Geotechnical material");
                    ProgressAnalysisEvent_RaiseEvent(0);

                    foreach (Interface ifc in Collections.Interfaces.Collection.Values)
                    {
                        Restraint R = null;
                        if (ifc.ParentTypeElement1 == ElementTypeEnum.Restraint)
                        {
                            R = Collections.Restraints.Get(ifc.ParentElementKey1).GetAs<Restraint>();
                        }
                        else
                        {
                            if (ifc.ParentTypeElement2 == ElementTypeEnum.Restraint)
                            {
                                R = Collections.Restraints.Get(ifc.ParentElementKey2).GetAs<Restraint>();
                            }
                        }

                        // Interfaces bordering a restraint that has a geotechnical material get a
                        // target initial force on every transverse hysteretic spring. This force
                        // comes from the soil weight above the spring's mid-height.
                        if (R != null && R.GetMaterialKey() > 0 && Collections.Templates[R.GetMaterialKey()] is GeotecnicalMaterial)
                        {
                            GeotecnicalMaterial gm = Collections.Templates[R.GetMaterialKey()] as GeotecnicalMaterial;

                            float coeff = 0;
                            LoadCondition lc = null;
                            int LCKey = R.LoadConditionKey;

                            if (LoadConditions.ContainsKey(LCKey))
                            {
                                lc = LoadConditions[LCKey];
                                coeff = (float)LoadTemplateManager.GetCoefficient(LC, subKey, lc, null);
                            }

                            for (int r = 0; r < ifc.Nrow; r++)
                            {
                                for (int c = 0; c < ifc.Ncol; c++)
                                {
                                    if (ifc.Trasv_1[ifc.idx(r, c)] is SpringHysteretic)
                                    {
                                        SpringHysteretic sk = (ifc.Trasv_1[ifc.idx(r, c)] as SpringHysteretic);
                                        Vector3[] spl = ifc.GetSpringCoordinate(ifc.idx(r, c));

                                        float zi = 0.5f * (spl.Max(x => x.Z) + spl.Min(x => x.Z));
                                        zi = Convert.ToSingle(R.Zg) - zi;

                                        // Depth is Zg minus the spring's mid-height, and w = unit
                                        // weight · depth · spring area. The horizontal stress
                                        // −Ko·w is scaled by the combination coefficient, which is
                                        // 0 when the load condition is missing.
                                        double w = gm.w * zi * sk.Area;

                                        double Ko = gm.GetKo();

                                        double sigmaH = -Ko * w;

                                        sk.F0_Target = sigmaH * coeff;
                                    }
                                }
                            }
                        }
                        ProgressAnalysisEvent_RaiseEvent((int)((++Np / count) * 100));
                    }
                }
                #endregion

                // Modal dynamic analyses take |Fo.X| as the reference force; all others take the
                // resultant projected on the analysis direction. A zero result only triggers a
                // warning.
                if (an.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                {
                    AnSt.Fo = Math.Abs(Fo.X);
                }
                else
                {
                    AnSt.Fo = Math.Abs(Vector3.Dot(Fo, HdirAnalysis));
                }
                if (AnSt.Fo == 0)
                {
                    LogAnalysisEvent_RaiseEvent("Warning Fo = 0! Check the load combination '" + Collections.LoadCombinations[an.LoadCombinationKey].Name + "' and the direction of the analysis");
                }
            }
            catch (Exception err)
            {
                LogAnalysisEvent_RaiseEvent("Error in GenerateLoadsForAnalysis, the loads are not complete: " + err.Message);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Thin wrapper that forwards every argument to q.ComputeAreaLoad, with the vault's parent
        /// element passed as the geometric element; Collections is taken by ref but neither read
        /// nor reassigned here.
        /// </summary>
        private static Element ComputeAreaLoadForVault(ref Collections Collections, Element GE, Quad q, AreaLoadElement area, Analysis an,
           int LoadCombinationKey,
           int subKey,
           SortedList<int, LoadCombination> LoadCombinations,
           SortedList<int, LoadCondition> LoadConditions,
           SortedList<int, LoadTemplate> LoadTemplates, bool IsSeismic, Vector3 DirAnalysis)
        {

            return q.ComputeAreaLoad(GE, area, an, LoadCombinationKey, subKey, LoadCombinations, LoadConditions, LoadTemplates, IsSeismic, DirAnalysis);

        }

    }
}
