using MatrixManager;
using ModelLibrary;
using Objects;
using Objects.Analyses;
using Objects.Material;
using Objects.Section;
using Objects.Template;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using System;
using System.Linq;
using Collections = ModelLibrary.Collections;

namespace ModelManagement.ComputationalElementsOperations
{
    public static class FrameSDBHOperations
    {
        static double tollEI = 1e-3;

        #region Internal Operations
        /// <summary>
        /// Increments from interface elements are merged into the element before the section
        /// strains are recomputed. The sections therefore see the total increment.
        /// </summary>
        public static void UpdateUElem(ref Frame f, LinearSystem A,ModelLibrary.Collections _coll)
        {
            f.Status.Compute_du(f, A);
            if (f.NI > 0)
            {
                foreach (int key in f.InterfaceKeys)
                {
                    if (_coll.InterfacesMF.Collection.ContainsKey(key))
                    {
                        InterfaceMF i = _coll.InterfacesMF.Get(key).GetAs<InterfaceMF>();
                        
                        double[] dU = new double[i.DimAffTot];
                        i.Compute_dUElem(A, ref dU);
                        f.ComputedU_int(dU);
                    }
                }
            }

            for (int si = 0; si < f.NSections; si++)
            {
                var sec = _coll.FrameSections.Get(f.SectionKeys[si]) as FrameSection;
                ComputeSectionDeformations(f, sec, si);
            }
        }
        /// <summary>
        /// Adds the stored increment dU scaled by m to U. Only the 12 element dofs are touched.
        /// </summary>
        public static void UpdateUElem(Frame f, LinearSystem LS, double m)
        {
            for (int i = 0; i < 12; i++)
            {
                f.Status.U[i] += f.Status.dU[i] * m;
            }
        }
        #endregion 
        
        /// <summary>
        /// The element state and the discontinuity parameters are reset before each section, so all
        /// of them restart from their initial condition.
        /// </summary>
        public static void SetInitial(Collections Collections, Frame f)
        {
            f.InitUint();
            f.Status.SetInitial(f);
            f.InitDiscontinuityParameters();
            for (int si = 0; si < f.NSections; si++)
            {
                ((FrameSection)Collections.FrameSections.Get(f.SectionKeys[si])).SetInitial();
            }
        }
        /// <summary>
        /// Fixed table of the direction index per element dof: 0–3 → 1, 2, 1, 2; 4–7 → 2, 1, 2, 1;
        /// 8–11 → 0. Indices outside 0–11 return 0.
        /// </summary>
        public static int GetIndexDirGdl(int i)
        {
            int dir = 0;
            switch (i)
            {
                case 0:
                    dir = 1;
                    break;
                case 1:
                    dir = 2;
                    break;
                case 2:
                    dir = 1;
                    break;
                case 3:
                    dir = 2;
                    break;
                case 4:
                    dir = 2;
                    break;
                case 5:
                    dir = 1;
                    break;
                case 6:
                    dir = 2;
                    break;
                case 7:
                    dir = 1;
                    break;
                case 8:
                    dir = 0;
                    break;
                case 9:
                    dir = 0;
                    break;
                case 10:
                    dir = 0;
                    break;
                case 11:
                    dir = 0;
                    break;
            }
            return dir;
        }
        /// <summary>
        /// Returns 3 for dofs 1, 3, 5, 7, 10 and 11, and 0 otherwise; out-of-range indices also
        /// give 0.
        /// </summary>
        public static int GetTrasv(int i)
        {
            int traf = 0;
            switch (i)
            {
                case 0:
                    traf = 0;
                    break;
                case 1:
                    traf = 3;
                    break;
                case 2:
                    traf = 0;
                    break;
                case 3:
                    traf = 3;
                    break;
                case 4:
                    traf = 0;
                    break;
                case 5:
                    traf = 3;
                    break;
                case 6:
                    traf = 0;
                    break;
                case 7:
                    traf = 3;
                    break;
                case 8:
                    traf = 0;
                    break;
                case 9:
                    traf = 0;
                    break;
                case 10:
                    traf = 3;
                    break;
                case 11:
                    traf = 3;
                    break;
            }
            return traf;
        }
        /// <summary>
        /// End node of each dof, 0 or 1. Indices outside 0–11 give node 0.
        /// </summary>
        public static int GetIdNodo(int i)
        {
            int nd = 0;
            switch(i)
            {
                case 0:
                    nd = 0;
                    break;
                case 1:
                    nd = 0;
                    break;
                case 2:
                    nd = 1;
                    break;
                case 3:
                    nd = 1;
                    break;
                case 4:
                    nd = 0;
                    break;
                case 5:
                    nd = 0;
                    break;
                case 6:
                    nd = 1;
                    break;
                case 7:
                    nd = 1;
                    break;
                case 8:
                    nd = 0;
                    break;
                case 9:
                    nd = 1;
                    break;
                case 10:
                    nd = 0;
                    break;
                case 11:
                    nd = 1;
                    break;
            }
            return nd;
        }

        private static bool IsElasticOmogeneo(Collections Collections, Frame f)
        {
            return ((FrameSection)Collections.FrameSections.Get(f.SectionKeys.First())
                ).FrameSectionType == FrameSectionTypeEnum.Elastic;
        }



        /// <summary>
        /// End forces as the sum of Bᵀ·ΔF over the sections, each weighted by its Length. These are
        /// increments, since DeltaForces is used.
        /// </summary>
        public static double[] ComputeElementForces(Collections Collections, Frame f)
        {
            double[] g = new double[12];
            for (int i = 0; i < f.NSections; i++)
            {
                FrameSection s_i = (FrameSection)Collections.FrameSections.Get(f.SectionKeys[i]);

                for (int ind = 0; ind < 12; ind++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        g[ind] += s_i.ReadB(j, ind) * s_i.Status.DeltaForces[j] * s_i.Length;
                    }
                }
            }
            return g;
        }
        public static void ComputeSectionDeformations(Frame f, FrameSection sec, int index)
        {
            ComputeSectionDeformations_FreeFrame(f, sec);
        }
        public static void ComputeSectionDeformations_FreeFrame(Frame f, FrameSection sec)
        {

            for (int j = 0; j < 4; j++)
            {
                sec.Status.DeltaDeformations[j] = 0;
                for (int ind = 0; ind < 12; ind++)
                {
                    sec.Status.DeltaDeformations[j] += sec.ReadB(j, ind) * f.Status.dU[ind];
                }
            }
        }

        /// <summary>
        /// Linear elastic stiffness built from the first section's initial values. Bending blocks
        /// 0–3 use EIz and 4–7 use EIy, while 8–9 are axial and 10–11 torsion, with no coupling
        /// between blocks. Zeroing K first clears any terms left from earlier calls. The method
        /// always returns 0.
        /// </summary>
        public static int ComputeK(ref Frame f, double alfa)
        {

            FrameSection s_i = (FrameSection)ModelLibrary.Model.GetIstance().Collections.FrameSections.Get(f.SectionKeys.First());
            double EA_L = s_i.GetEA0() / f.L;
            double GJt_L = s_i.GetGJt0() / f.L;
            double EIy = s_i.GetEIy0();
            double EIz = s_i.GetEIz0();
            double EIy_L3 = EIy / Math.Pow(f.L, 3);
            double EIy_L2 = EIy / Math.Pow(f.L, 2);
            double EIy_L1 = EIy / f.L;
            double EIz_L3 = EIz / Math.Pow(f.L, 3);
            double EIz_L2 = EIz / Math.Pow(f.L, 2);
            double EIz_L1 = EIz / f.L;
            f.Status.K.SetZero();

            f.Status.K[0, 0] = 12.0 * EIz_L3;
            f.Status.K[1, 0] = 6.0 * EIz_L2;
            f.Status.K[2, 0] = -12.0 * EIz_L3;
            f.Status.K[3, 0] = 6.0 * EIz_L2;

            f.Status.K[0, 1] = 6.0 * EIz_L2;
            f.Status.K[1, 1] = 4.0 * EIz_L1;
            f.Status.K[2, 1] = -6.0 * EIz_L2;
            f.Status.K[3, 1] = 2.0 * EIz_L1;

            f.Status.K[0, 2] = -12.0 * EIz_L3;
            f.Status.K[1, 2] = -6.0 * EIz_L2;
            f.Status.K[2, 2] = 12.0 * EIz_L3;
            f.Status.K[3, 2] = -6.0 * EIz_L2;

            f.Status.K[0, 3] = 6.0 * EIz_L2;
            f.Status.K[1, 3] = 2.0 * EIz_L1;
            f.Status.K[2, 3] = -6.0 * EIz_L2;
            f.Status.K[3, 3] = 4.0 * EIz_L1;

            f.Status.K[4, 4] = 12.0 * EIy_L3;
            f.Status.K[5, 4] = 6.0 * EIy_L2;
            f.Status.K[6, 4] = -12.0 * EIy_L3;
            f.Status.K[7, 4] = 6.0 * EIy_L2;

            f.Status.K[4, 5] = 6.0 * EIy_L2;
            f.Status.K[5, 5] = 4.0 * EIy_L1;
            f.Status.K[6, 5] = -6.0 * EIy_L2;
            f.Status.K[7, 5] = 2.0 * EIy_L1;

            f.Status.K[4, 6] = -12.0 * EIy_L3;
            f.Status.K[5, 6] = -6.0 * EIy_L2;
            f.Status.K[6, 6] = 12.0 * EIy_L3;
            f.Status.K[7, 6] = -6.0 * EIy_L2;

            f.Status.K[4, 7] = 6.0 * EIy_L2;
            f.Status.K[5, 7] = 2.0 * EIy_L1;
            f.Status.K[6, 7] = -6.0 * EIy_L2;
            f.Status.K[7, 7] = 4.0 * EIy_L1;

            f.Status.K[8, 8] = EA_L;
            f.Status.K[8, 9] = -EA_L;
            f.Status.K[9, 8] = -EA_L;
            f.Status.K[9, 9] = EA_L;

            f.Status.K[10, 10] = GJt_L;
            f.Status.K[10, 11] = -GJt_L;
            f.Status.K[11, 10] = -GJt_L;
            f.Status.K[11, 11] = GJt_L;

            return 0;
        }

        /// <summary>
        /// Creates one section per integration point from the element's template and inserts it
        /// into the collection. SectionKeys[berIndex] is set to the new key. Sections are only
        /// built when the template's material belongs to the Material purpose group.
        /// </summary>
        public static void InitFrameSections(Collections collections, Frame f)
        {
            IntegrationMethodEnum im;
            f.InitForSolver();
            f.InitDiscontinuityParameters();
            im = f.GetIntegrationMethod();
            for (int berIndex = 0; berIndex < f.NSections; berIndex++)
            {
                FrameSection sec = null;
                int tmp = f.SectionTemplateKey;
                FrameSectionTemplateBase sectemp = collections.Templates[tmp] as FrameSectionTemplateBase;
                TemplateBase mt = collections.Templates[sectemp.GetMaterialKey()];
                TemplateBase mt_conf, mt_rein;
                ElasticFrameSection sere;
                mt_conf = null;
                mt_rein = null;
                if (PurposeTypeManager.SamePurposeTypeGroup(mt.PurposeType, PurposeTypeEnum.MasonryMaterial))
                {
                    MaterialBase matb = mt as MaterialBase;
                    f.FrameType = sectemp.GetFrameType();
                    switch (sectemp.GetFrameSectionType())
                    {
                        case FrameSectionTypeEnum.Elastic:
                            sere = new ElasticFrameSection();
                            sec = sere;
                            collections.FrameSections.Insert(sere);
                            sere.FrameSectionType = FrameSectionTypeEnum.Elastic;
                            sere.EA = sectemp.GetEA(matb);
                            sere.ESy = sectemp.GetESy(matb);
                            sere.ESz = sectemp.GetESz(matb);
                            sere.EIy = sectemp.GetEIy(matb);
                            sere.EIz = sectemp.GetEIz(matb);
                            sere.EIyz = sectemp.GetEIyz(matb);
                            sere.GJt = sectemp.GetGJt(matb);
                            sere.Abscissa = (Operations.GetAbscissa(berIndex, f.NSections, f.L, im));
                            sere.Length = sectemp.GetH();
                            sere.ParentKey = f.Key;
                            sere.ParentType = f.TypeElem;
                            sere.Status.Key = berIndex;
                            sere.Status.ParentKey = sere.Key;
                            f.SectionKeys[berIndex] = sere.Key;
                            sere.ParentKey = f.Key;
                            sere.ParentType = ElementTypeEnum.PlasticFrameSection;
                            break;
                        case FrameSectionTypeEnum.Plastic:
                            PlasticFrameSection sepl = new PlasticFrameSection();
                            sec = sepl;
                            collections.FrameSections.Insert(sepl);
                            sepl.FrameSectionType = FrameSectionTypeEnum.Plastic;
                            sepl.Abscissa = (Operations.GetAbscissa(berIndex, f.NSections, f.L, im));
                            sepl.Length = sectemp.GetH();
                            sepl.ParentKey = f.Key;
                            sepl.ParentType = f.TypeElem;
                            switch (f.FrameType)
                            {
                                case FrameTypeEnum.Elastic:
                                    sepl.EA = sectemp.GetEA(matb);
                                    sepl.ESy = 0;
                                    sepl.ESz = 0;
                                    sepl.EIz = sectemp.GetEIz(matb);
                                    sepl.EIy = sectemp.GetEIy(matb);
                                    sepl.EIyz = 0;
                                    sepl.GJt = sectemp.GetGJt(matb);
                                    sepl.Status.Key = berIndex;
                                    sepl.Status.ParentKey = sepl.Key;
                                    f.SectionKeys[berIndex] = sepl.Key;
                                    break;
                                case FrameTypeEnum.BilinearPlasticBeamColumn:
                                    sepl.EA = sectemp.GetEA(matb);
                                    sepl.ESy = 0;
                                    sepl.ESz = 0;
                                    sepl.EIz = sectemp.GetEIz(matb);
                                    sepl.EIy = sectemp.GetEIy(matb);
                                    sepl.EIyz = 0;
                                    sepl.GJt = sectemp.GetGJt(matb);
                                    sepl.Status.Key = berIndex;
                                    sepl.Status.ParentKey = sepl.Key;
                                    f.SectionKeys[berIndex] = sepl.Key;
                                    MomentCurvature M_chi_y = null;
                                    MomentCurvature M_chi_z = null;
                                    if (sectemp.GetMaterialTypeXY() == FrameSectionTemplateMaterialTypeEnum.MomentCurvaure_MultilinearPlasticEllipticINT)
                                    {
                                        M_chi_y = collections.Templates[sectemp.GetMomentCurvatureXYKey()] as MomentCurvature;
                                        sepl.Springs[0] = new SpringMultiLinearPlastic(0, M_chi_y.Mom, M_chi_y.Chi, 0, 0, 0);
                                    }
                                    else
                                    {
                                        sepl.Springs[0] = new SpringStok(sectemp.GetEIyo(
                                        matb, M_chi_y), sectemp.GetMyYt(
                                        matb, M_chi_y), sectemp.GetMyUt(
                                        matb, M_chi_y), sectemp.GetUyrt(
                                        matb, M_chi_y), sectemp.GetAlfaRyt(
                                        matb, M_chi_y), sectemp.GetAlfaUyt(
                                        matb, M_chi_y));

                                    }
                                    sepl.Springs[0].SpringPurpose = SpringPurposeEnum.PlasticFrameSection;
                                    sepl.Springs[0].Key = 0;
                                    if (sectemp.GetMaterialTypeXZ() == FrameSectionTemplateMaterialTypeEnum.MomentCurvaure_MultilinearPlasticEllipticINT)
                                    {
                                        M_chi_z = collections.Templates[sectemp.GetMomentCurvatureXZKey()] as MomentCurvature;
                                        sepl.Springs[1] = new SpringMultiLinearPlastic(0, M_chi_z.Mom, M_chi_z.Chi, 0, 0, 0);
                                    }
                                    else
                                    {
                                        sepl.Springs[1] = new SpringStok(sectemp.GetEIzo(
                                            matb, M_chi_z), sectemp.GetMzYt(
                                            matb, M_chi_z), sectemp.GetMzUt(
                                            matb, M_chi_z), sectemp.GetUzrt(
                                            matb, M_chi_z), sectemp.GetAlfaRzt(
                                            matb, M_chi_z), sectemp.GetAlfaUzt(
                                            matb, M_chi_z));
                                    }
                                    sepl.Springs[1].SpringPurpose = SpringPurposeEnum.PlasticFrameSection;
                                    sepl.Springs[1].Key = 1;
                                    break;
                                case FrameTypeEnum.ForceBasedBeamColumn:
                                    sepl.Springs = null;
                                    break;
                                case FrameTypeEnum.DisplacementBasedBeamColumn:
                                    sepl.Springs = null;
                                    break;
                                case FrameTypeEnum.SDBH:
                                    sepl.Springs = null;
                                    break;
                            }
                            f.SectionKeys[berIndex] = sepl.Key;
                            sepl.ParentKey = f.Key;
                            sepl.ParentType = ElementTypeEnum.PlasticFrameSection;
                            break;
                        case FrameSectionTypeEnum.Fiber:
                            mt_conf = null;
                            mt_rein = null;
                            if (sectemp is RectangularSectionTemplate && (sectemp as RectangularSectionTemplate).IsReinforced)
                            {
                                if (collections.Templates.ContainsKey(sectemp.GetUnconfinedMaterialKey()))
                                {
                                    mt_conf = collections.Templates[sectemp.GetUnconfinedMaterialKey()];
                                }

                                if (collections.Templates.ContainsKey(sectemp.GetReinforcementMaterialKey()))
                                {
                                    mt_rein = collections.Templates[sectemp.GetReinforcementMaterialKey()];
                                }
                            }
                            else
                            {
                                if (collections.Templates.ContainsKey(sectemp.GetMaterialKey()))
                                {
                                    mt_conf = collections.Templates[sectemp.GetMaterialKey()];
                                }
                            }

                            FiberFrameSection sefi = new FiberRectangularFrameSection();
                            sec = sefi;
                            sefi.FrameSectionType = FrameSectionTypeEnum.Fiber;
                            collections.FrameSections.Insert(sefi);
                            sefi.TypeElem = ElementTypeEnum.FiberFrameSection;
                            sefi.Abscissa = Operations.GetAbscissa(berIndex, f.NSections, f.L, im);
                            // Fiber sections use unit Length. The material is discretized only
                            // when the confining or base material template exists; the
                            // reinforcement material is optional.
                            sefi.Length = 1.0;
                            sefi.Status.Key = berIndex;
                            sefi.Status.ParentKey = sefi.Key;
                            sefi.FrameSectionType = FrameSectionTypeEnum.Fiber;
                            f.SectionKeys[berIndex] = sefi.Key;
                            sefi.ParentKey = f.Key;
                            sefi.ParentType = ElementTypeEnum.PlasticFrameSection;
                            if (mt_conf != null)
                            {
                                MaterialBase matbc = mt_conf as MaterialBase;

                                MaterialBase matbr = null;
                                if (mt_rein != null)
                                {
                                    matbr = mt_rein as MaterialBase;
                                }

                                sefi.discretize(matb, matbc, matbr, berIndex,sectemp,f);

                            }
                            break;
                    }
                    // Initial stiffnesses of the first section become the element reference
                    // values. EAo is later used to size the axial corrections.
                    if (berIndex == 0)
                    {
                        f.EAo = sec.GetEA0();
                        f.EIyo = sec.GetEIy0();
                        f.EIzo = sec.GetEIz0();
                    }

                }
            }
        }
        private static void UpdateShapeFunctions(Collections Collections, Frame f)
        {
            for (int si = 0; si < f.NSections; si++)
            {
                var sec = Collections.FrameSections.Get(f.SectionKeys[si]) as FrameSection;
                f.ComputeShapeFunctions(sec);
            }
        }
        #region Element Analysis

        public static void updateDomain(Frame f, LinearSystem LS, Collections Collections, double Mult, double IncrMult, Analysis an, int step, int iteration)
        {
            // Rolling back to the last committed state first means U is rebuilt from the committed
            // value plus the whole dU. Repeated calls in one step therefore do not accumulate.
            f.RevertToLastCommit();

            // Shape functions depend on the current discontinuity parameters, so they are
            // refreshed before dU is turned into section strains.
            UpdateShapeFunctions(Collections, f);

            f.Status.Compute_du(f, LS);
            for (int tmp = 0; tmp < 12; tmp++) // for each dof
            {
                f.Status.U[tmp] += f.Status.dU[tmp];
            }
            bool internaliteration = true;
            double EQAX_TO_PREVITE;

            double Nruotolarityt = an.SDB_Tolerance;
            int pruite = 0;
            double nd;
            nd = 0;

            // Inner iterations on section strains at fixed nodal displacements. Each pass corrects
            // axial strains so that the section axial forces tend towards a common value. The loop
            // runs at least once. It stops when the axial jump norm falls below SDB_Tolerance, or
            // once pruite exceeds SDB_MaxIterations, so at most SDB_MaxIterations + 1 passes are
            // made.
            do
            {
                pruite = pruite + 1;
                // The first pass maps the nodal increment dU onto section strains, including hinge
                // and element-load terms. Later passes apply only the axial correction with a
                // multiplier of 1.0.
                if (pruite == 1) // If is the first internal Iteration
                {
                    SectionAnalysis(Collections, f, IncrMult, true, iteration == 1, nd, false, pruite);
                    EQAX_TO_PREVITE = ComputeEquivalentAxialLoad2(ref f, Collections);
                } 
                else // It it is an internal iteratione 
                {
                    SectionAnalysis(Collections, f, IncrMult, false, iteration == 0, 1.0, false, pruite);
                    EQAX_TO_PREVITE = ComputeEquivalentAxialLoad2(ref f, Collections);
                }

                if (EQAX_TO_PREVITE < Nruotolarityt)
                {
                    internaliteration = false;
                }
                if (pruite > an.SDB_MaxIterations)
                {
                    internaliteration = false;
                }
            }
            while (internaliteration == true);

            // Beta parameters are updated from the converged section state. Internal forces are
            // integrated afterwards, so they use the refreshed shape functions.
            UpdateBetaParameters(Collections, f, step, iteration);

            GetInternalForces(Collections, f, false, step, iteration,IncrMult);
        }
        private static void GetInternalForces(Collections Collections, Frame f, bool Gauss, int step, int iteration, double IncrMult)
        {
            if (Gauss)
            {
                FrameSection s_i = (FrameSection)Collections.FrameSections.Get(f.SectionKeys.First());

                for (int si = 0; si < f.NSections; si++)
                {
                    var sec = Collections.FrameSections.Get(f.SectionKeys[si]) as FrameSection;

                    for (int ind = 0; ind < 12; ind++)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            f.Status.F[ind] += sec.ReadB(k, ind) * sec.Status.DeltaForces[k] * sec.Length;
                        }
                    }
                }
            }
            else
            {
                // Internal forces are accumulated onto F, and the equivalent nodal loads scaled by
                // IncrMult are subtracted. The static load vector P must therefore be refreshed
                // first.
                FrameOperations.UpdateStaticLoad(f);
                for (int ind = 0; ind < 12; ind++)
                {
                    f.Status.F[ind] += GetThisInternalForceMultiLinearInterpolation(Collections, f, ind);
                    f.Status.F[ind] -= f.P[ind] * IncrMult;
                }
            }
        }
        /// <summary>
        /// Fits a parabola N(x) = c1·x² + c2·x + c3 through the first three sections. It requires
        /// at least three sections and X[1] ≠ 0, X[2] ≠ X[1].
        /// </summary>
        private static double GetThisInternalForceParabolicInterpolation(Collections Collections, Frame f, int dof)
        {
            double F = 0;

            if (dof < 8)
            {
                double c1, c2, c3;
                int dir = f.getDirection(dof);
                int nsec = f.NSections;
                double[] N = new double[3];
                double[] X = new double[3];
                FrameSection sec;
                for (int isec = 0; isec < 3; isec++)
                {
                    sec = Collections.FrameSections.Get(f.SectionKeys[isec]) as FrameSection;
                    N[isec] = sec.Status.Forces[dir];
                    X[isec] = sec.Abscissa;
                }
                c3 = N[0];
                c1 = (N[2] - N[0] - ((N[1] - N[0]) * X[2] / X[1])) / (X[2] * X[2] - X[1] * X[2]);
                c2 = (-c1 * X[1]) + ((N[1] - N[0]) / X[1]);

                F += c1 * Int_Ndd_Per_XX(f, dof);
                F += c2 * Int_Ndd_Per_X(f, dof);
                F += c3 * Int_Ndd(f, dof);

            }
            else if (dof < 10)
            {
                int dir = f.getDirection(dof);
                int nsec = f.NSections - 1;
                double c2;
                double K0 = 0;
                FrameSection sec0, sec1;
                double N0, N1;
                double X0, X1;
                double d2 = f.SDBH_Coeff(dof, 5);
                for (int s = 0; s < nsec; s++)
                {
                    sec0 = Collections.FrameSections.Get(f.SectionKeys[s]) as FrameSection;
                    sec1 = Collections.FrameSections.Get(f.SectionKeys[s + 1]) as FrameSection;

                    N0 = sec0.Status.Forces[dir];
                    N1 = sec1.Status.Forces[dir];
                    X0 = sec0.Abscissa;
                    X1 = sec1.Abscissa;
                    c2 = (N1 - N0) / (X1 - X0);

                    K0 += N0 * Int_Nxd(f, dof, X0, X1, d2);
                    K0 += c2 * Int_Nxd_Per_X_Meno_Xm(f, dof, X0, X1, d2);
                }
                F = K0;
            }
            else if (dof == 10)
            {
                F = f.Status.K.Read(10, 10) * f.Status.U[10] + f.Status.K.Read(10, 11) * f.Status.U[11];
            }
            else if (dof == 11)
            {
                F = f.Status.K.Read(11, 10) * f.Status.U[10] + f.Status.K.Read(11, 11) * f.Status.U[11];
            }
            if (Math.Abs(F) < 0.0000001)
            {
                F = 0;
            }
            return F;


        }

        /// <summary>
        /// End forces from a section force that varies linearly between neighbouring sections, N(x)
        /// = N0 + c2·(x − X0). Span integrals of the shape-function derivatives are weighted by
        /// that line. Dofs 0–7 use the bending coefficients 3 and 4, dofs 8–9 use the axial
        /// coefficient 5, and torsion uses the elastic stiffness on dU.
        /// </summary>
        private static double GetThisInternalForceMultiLinearInterpolation(Collections Collections, Frame f, int dof)
        {
            double F = 0;

            if (dof < 8)
            {

                int dir = f.getDirection(dof);
                int nsec = f.NSections - 1;
                double c2;
                double K0 = 0;
                FrameSection sec0, sec1;
                double N0, N1;
                double X0, X1;
                double d3 = f.SDBH_Coeff(dof, 3), d4 = f.SDBH_Coeff(dof, 4);
                for (int s = 0; s < nsec; s++)
                {
                    sec0 = Collections.FrameSections.Get(f.SectionKeys[s]) as FrameSection;
                    sec1 = Collections.FrameSections.Get(f.SectionKeys[s + 1]) as FrameSection;

                    N0 = sec0.Status.DeltaForces[dir];
                    N1 = sec1.Status.DeltaForces[dir];
                    X0 = sec0.Abscissa;
                    X1 = sec1.Abscissa;
                    c2 = (N1 - N0) / (X1 - X0);

                    K0 += N0 * Int_Ndd_Tra_Xm_E_Xm_piu(f, dof, X0, X1, d3, d4);
                    K0 += c2 * Int_Ndd_Per_X_Meno_Xm_Tra_Xm_E_Xm_piu(f, dof, X0, X1, d3, d4);

                }
                F = K0;
            }
            else if (dof < 10)
            {
                int dir = f.getDirection(dof);
                int nsec = f.NSections - 1;
                double c2;
                double K0 = 0;
                FrameSection sec0, sec1;
                double N0, N1;
                double X0, X1;
                double d2 = f.SDBH_Coeff(dof, 5);
                for (int s = 0; s < nsec; s++)
                {
                    sec0 = Collections.FrameSections.Get(f.SectionKeys[s]) as FrameSection;
                    sec1 = Collections.FrameSections.Get(f.SectionKeys[s + 1]) as FrameSection;

                    N0 = sec0.Status.DeltaForces[dir];
                    N1 = sec1.Status.DeltaForces[dir];
                    X0 = sec0.Abscissa;
                    X1 = sec1.Abscissa;
                    c2 = (N1 - N0) / (X1 - X0);

                    K0 += N0 * Int_Nxd(f, dof, X0, X1, d2);
                    K0 += c2 * Int_Nxd_Per_X_Meno_Xm(f, dof, X0, X1, d2);
                }
                F = K0;
            }
            else if (dof == 10)
            {
                F = f.Status.K.Read(10, 10) * f.Status.dU[10] + f.Status.K.Read(10, 11) * f.Status.dU[11];
            }
            else if (dof == 11)
            {
                F = f.Status.K.Read(11, 10) * f.Status.dU[10] + f.Status.K.Read(11, 11) * f.Status.dU[11];
            }
            // Values below 1e-7 in magnitude are snapped to zero so round-off does not leave
            // spurious end forces.
            if (Math.Abs(F) < 0.0000001)
            {
                F = 0;
            }
            return F;
        }

        /// <summary>
        /// Piecewise-linear force handled through step functions: a base line from the first two
        /// sections plus a slope change at each interior section.
        /// </summary>
        private static double GetThisInternalForceMultipleHinges(Collections Collections, Frame f, int dof)
        {
            double F = 0;

            if (dof < 8)
            {
                FrameSection sec0 = Collections.FrameSections.Get(f.SectionKeys[0]) as FrameSection;
                FrameSection sec1 = Collections.FrameSections.Get(f.SectionKeys[1]) as FrameSection;
                int dir = f.getDirection(dof);
                double N0 = sec0.Status.Forces[dir], N1 = sec1.Status.Forces[dir];
                double c2 = (N1 - N0) / (sec1.Abscissa - sec0.Abscissa);

                double K0 = Int_Ndd(f, dof);
                double K1 = Int_Ndd_PER_X_meno_X1(f, dof, sec0.Abscissa);
                F = -K0 * N0 - K1 * c2;
                if (f.NSections > 2)
                {
                    int nsec = f.NSections - 1;
                    double c1, c3;
                    FrameSection sec1_1, sec1_0;
                    double N1_1, N1_0;
                    double X1_1, X1_0;
                    K0 = 0;
                    for (int s = 1; s < nsec; s++)
                    {
                        sec1 = Collections.FrameSections.Get(f.SectionKeys[s]) as FrameSection;
                        sec1_0 = Collections.FrameSections.Get(f.SectionKeys[s - 1]) as FrameSection;
                        sec1_1 = Collections.FrameSections.Get(f.SectionKeys[s + 1]) as FrameSection;
                        N1 = sec1.Status.Forces[dir];
                        N1_0 = sec1_0.Status.Forces[dir];
                        N1_1 = sec1_1.Status.Forces[dir];
                        double X1 = sec1.Abscissa;
                        X1_0 = sec1_0.Abscissa;
                        X1_1 = sec1_1.Abscissa;
                        c1 = (N1 - N1_0) / (X1 - X1_0);
                        c3 = (N1_1 - N1) / (X1_1 - X1);
                        K0 += N1 * Int_Ndd_per_U_X_meno_Xm(f, dof, X1);
                        K0 -= N1_0 * Int_Ndd_per_U_X_meno_Xm(f, dof, X1);
                        K0 += c3 * Int_Ndd_per_X_meno_Xm_per_U_X_meno_Xm(f, dof, X1);
                        K0 -= c1 * Int_Ndd_per_X_meno_Xm1_per_U_X_meno_Xm(f, dof, X1_0, X1);
                    }
                    F += K0;
                }
            }
            else if (dof < 10)
            {
                FrameSection sec0 = Collections.FrameSections.Get(f.SectionKeys[0]) as FrameSection;
                FrameSection sec1 = Collections.FrameSections.Get(f.SectionKeys[1]) as FrameSection;
                int dir = f.getDirection(dof);
                double N0 = sec0.Status.Forces[dir], N1 = sec1.Status.Forces[dir];
                double c2 = (N1 - N0) / (sec1.Abscissa - sec0.Abscissa);

                double K0 = Int_Nxd(f, dof);
                double K1 = Int_Nxd_per_X_meno_X1(f, dof, sec0.Abscissa);
                F = K0 * N0 + K1 * c2;
                if (f.NSections > 2)
                {
                    int nsec = f.NSections - 1;
                    double c1, c3;
                    FrameSection sec1_1, sec1_0;
                    double N1_1, N1_0;
                    double X1_1, X1_0;

                    for (int s = 1; s < nsec; s++)
                    {
                        sec1 = Collections.FrameSections.Get(f.SectionKeys[s]) as FrameSection;
                        sec1_0 = Collections.FrameSections.Get(f.SectionKeys[s - 1]) as FrameSection;
                        sec1_1 = Collections.FrameSections.Get(f.SectionKeys[s + 1]) as FrameSection;
                        N1 = sec1.Status.Forces[dir];
                        N1_0 = sec1_0.Status.Forces[dir];
                        N1_1 = sec1_1.Status.Forces[dir];
                        double X1 = sec1.Abscissa;
                        X1_0 = sec1_0.Abscissa;
                        X1_1 = sec1_1.Abscissa;
                        c1 = (N1 - N1_0) / (X1 - X1_0);
                        c3 = (N1_1 - N1) / (X1_1 - X1);
                        F += (N1 - N1_0) * Int_Nxd_per_U_X_meno_Xm(f, dof, X1);
                        F += c3 * Int_Nxd_per_X_meno_Xm_per_U_X_meno_Xm(f, dof, X1);
                        F -= c1 * Int_Nxd_per_X_meno_Xm1_per_U_X_meno_Xm(f, dof, X1_0, X1);
                    }
                }
            }

            else if (dof == 10)
            {
                F = f.Status.K.Read(10, 10) * f.Status.U[10] + f.Status.K.Read(10, 11) * f.Status.U[11];
            }
            else if (dof == 11)
            {
                F = f.Status.K.Read(11, 10) * f.Status.U[10] + f.Status.K.Read(11, 11) * f.Status.U[11];
            }
            if (Math.Abs(F) < 0.0000001)
            {
                F = 0;
            }
            return F;
        }
        private static double Int_Nxd(Frame f, int dof)
        {
            return f.SDBH_Coeff(dof, 5) * Int_g2d(f, dof);
        }
        private static double Int_Nxd_Per_X(Frame f, int dof)
        {
            return Int_Nxd_per_X_meno_X1(f, dof, 0);
        }

        private static double Int_Nxd_per_X_meno_X1(Frame f, int dof, double X1)
        {
            return f.SDBH_Coeff(dof, 5) * Int_g2d_x_meno_x1(f, dof, X1);
        }
        private static double Int_Nxd_per_U_X_meno_Xm(Frame f, int dof, double Xm)
        {
            return f.SDBH_Coeff(dof, 5) * Int_g2d_per_U_x_meno_Xm(f, dof, Xm);
        }
        private static double Int_Nxd_per_X_meno_Xm_per_U_X_meno_Xm(Frame f, int dof, double Xm)
        {
            return f.SDBH_Coeff(dof, 5) * Int_g2d_per_X_meno_Xm_Per_U_X_meno_Xm(f, dof, Xm);
        }

        private static double Int_Nxd_per_X_meno_Xm1_per_U_X_meno_Xm(Frame f, int dof, double Xm, double Xm1)
        {
            return f.SDBH_Coeff(dof, 5) * Int_g2d_Per_x_meno_Xm1_Per_U_x_meno_Xm(f, dof, Xm, Xm1);
        }
        private static double Z(double i)
        {
            return (i != 0) ? 1.0 : 0.0;
        }
        private static double Int_g2d(Frame f, int dof)
        {
            double s = 0;
            for (int i = 0; i < f.NSections; i++)
            {
                s += f.GetLambda(dof, i);
            }
            s += f.L;
            return s;
        }

        private static double Int_g2d(Frame f, int dof, double Xm, double XmPiu)
        {
            double s = 0; double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;
                s += f.GetLambda(dof, i) * (f.Gradino((Xi - Xm), false) - f.Gradino((Xi - XmPiu), true));
            }
            s += (XmPiu - Xm);
            return s;
        }

        private static double Int_g2d_Per_X_meno_Xm(Frame f, int dof, double Xm, double XmPiu)
        {
            double s = 0; double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;
                s += f.GetLambda(dof, i) * (Xi - Xm) * (f.Gradino((Xi - Xm), false) - f.Gradino((Xi - XmPiu), true));
            }
            s += 1.0 / 2.0 * (XmPiu - Xm) * (XmPiu - Xm);
            return s;
        }
        private static double Int_g2d_x_meno_x1(Frame f, int dof, double X1)
        {
            double s = 0; double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;
                s += f.GetLambda(dof, i) * (Xi - X1);
            }
            s += f.L * f.L / 2 - f.L * X1;
            return s;
        }
        private static double Int_g2d_per_U_x_meno_Xm(Frame f, int dof, double Xm)
        {
            double s = 0; double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;

                s += f.GetLambda(dof, i) * f.Gradino((Xi - Xm), true);

            }
            s += (f.L - Xm);
            return s;
        }
        private static double Int_g2d_per_X_meno_Xm_Per_U_X_meno_Xm(Frame f, int dof, double Xm)
        {
            double s = 0; double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;

                s += f.GetLambda(dof, i) * (Xi - Xm) * f.Gradino((Xi - Xm), true);

            }
            s += Math.Pow((f.L - Xm), 2) / 2.0;
            return s;
        }

        private static double Int_g2d_Per_x_meno_Xm1_Per_U_x_meno_Xm(Frame f, int dof, double Xm, double Xm1)
        {
            double s = 0; double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;

                s += f.GetLambda(dof, i) * (Xi - Xm1) * f.Gradino((Xi - Xm), true);

            }
            s += Math.Pow(f.L - Xm1, 2) / 2.0;
            return s;

        }
        private static double Int_Ndd(Frame f, int dof)
        {
            double sc3 = f.SDBH_Coeff(dof, 3);
            double sc4 = f.SDBH_Coeff(dof, 4);
            return sc3 * Int_f3dd(f, dof) + sc4 * Int_f4dd(f, dof);
        }
        private static double Int_Ndd_Per_X(Frame f, int dof)
        {
            double sc3 = f.SDBH_Coeff(dof, 3);
            double sc4 = f.SDBH_Coeff(dof, 4);
            return sc3 * Int_f3dd_Per_X(f, dof) + sc4 * Int_f4dd_Per_X(f, dof);
        }
        private static double Int_Ndd_Per_XX(Frame f, int dof)
        {
            double sc3 = f.SDBH_Coeff(dof, 3);
            double sc4 = f.SDBH_Coeff(dof, 4);
            return sc3 * Int_f3dd_Per_XX(f, dof) + sc4 * Int_f4dd_Per_XX(f, dof);
        }
        private static double Int_Ndd_PER_X_meno_X1(Frame f, int dof, double X1)
        {
            double sc3 = f.SDBH_Coeff(dof, 3);
            double sc4 = f.SDBH_Coeff(dof, 4);
            return sc3 * Int_f3dd_per__X_meno_X1(f, dof, X1) + sc4 * Int_f4dd_per__X_meno_X1(f, dof, X1);
        }

        private static double Int_Nxd(Frame f, int dof, double Xm, double XmPiu1, double D2)
        {
            double K0 = 0;
            if (Xm == f.L)
            {
                return K0;
            }
            K0 = D2 * Int_g2d(f, dof, Xm, XmPiu1);
            return K0;
        }
        private static double Int_Nxd_Per_X_Meno_Xm(Frame f, int dof, double Xm, double XmPiu, double D2)
        {
            double K0 = 0;
            if (Xm == f.L)
            {
                return K0;
            }
            K0 = D2 * Int_g2d_Per_X_meno_Xm(f, dof, Xm, XmPiu);
            return K0;
        }
        /// <summary>
        /// A span that starts at the element end has no length, so its integral is zero.
        /// </summary>
        private static double Int_Ndd_Tra_Xm_E_Xm_piu(Frame f, int dof, double Xm, double XmPiu, double C3, double C4)
        {
            double K0 = 0;
            if (Xm == f.L)
            {
                return K0;
            }

            K0 = C3 * Int_f3dd_Tra_Xm_E_Xm_piu(f, dof, Xm, XmPiu) + C4 * Int_f4dd_Tra_Xm_E_Xm_piu(f, dof, Xm, XmPiu);
            return K0;
        }
        private static double Int_Ndd_Per_X_Meno_Xm_Tra_Xm_E_Xm_piu(Frame f, int dof, double Xm, double XmPiu, double C3, double C4)
        {
            double K0 = 0;
            if (Xm == f.L)
            {
                return K0;
            }
            K0 = C3 * Int_f3dd_Per_X_Meno_Xm_Tra_Xm_E_Xm_piu(f, dof, Xm, XmPiu) + C4 * Int_f4dd_Per_X_Meno_Xm_Tra_Xm_E_Xm_piu(f, dof, Xm, XmPiu);
            return K0;
        }
        private static double Int_Ndd_per_U_X_meno_Xm(Frame f, int dof, double Xm)
        {
            double K0 = 0;
            if (Xm == f.L)
            {
                return K0;
            }
            double C3, C4;
            C3 = f.SDBH_Coeff(dof, 3);
            C4 = f.SDBH_Coeff(dof, 4);
            K0 = C3 * Int_f3dd_per_U_X_meno_Xm(f, dof, Xm) + C4 * Int_f4dd_per_U_X_meno_Xm(f, dof, Xm);
            return K0;
        }
        private static double Int_Ndd_per_X_meno_Xm_per_U_X_meno_Xm(Frame f, int dof, double Xm)
        {
            double K0 = 0;
            if (Xm == f.L)
            {
                return K0;
            }
            double C3, C4;
            C3 = f.SDBH_Coeff(dof, 3);
            C4 = f.SDBH_Coeff(dof, 4);
            K0 = C3 * Int_f3dd_PER_X_meno_Xm_PER_U_X_meno_Xm(f, dof, Xm) + C4 * Int_f4dd_PER_X_meno_Xm_PER_U_X_meno_Xm(f, dof, Xm);
            return K0;
        }
        private static double Int_Ndd_per_X_meno_Xm1_per_U_X_meno_Xm(Frame f, int dof, double Xm1, double Xm)
        {
            double K0 = 0;
            if (Xm == f.L)
            {
                return K0;
            }
            double C3, C4;
            C3 = f.SDBH_Coeff(dof, 3);
            C4 = f.SDBH_Coeff(dof, 4);
            K0 = C3 * Int_f3dd_PER_X_meno_Xm1_PER_U_X_meno_Xm(f, dof, Xm1, Xm) + C4 * Int_f4dd_PER_X_meno_Xm1_PER_U_X_meno_Xm(f, dof, Xm1, Xm);
            return K0;
        }
        /// <summary>
        /// The closed-form integrals below cover the second derivatives of the x² (f3) and x³ (f4)
        /// shape terms over [0, L]. Each section at Xi = Xi_beta·L also adds a concentrated term:
        /// GetLambda times the integrand at Xi. Example for f3: ∫2 dx = 2L, so the result is 2·(Σλ
        /// + L).
        /// </summary>
        private static double Int_f3dd(Frame f, int dof)
        {
            double s = 0;
            for (int i = 0; i < f.NSections; i++)
            {
                s += f.GetLambda(dof, i);
            }
            s += f.L;
            s *= 2.0;
            return s;
        }
        private static double Int_f3dd_Per_X(Frame f, int dof)
        {
            double s = 0;
            double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;
                s += f.GetLambda(dof, i) * Xi;
            }
            s *= 2.0;
            s += f.L * f.L;
            return s;
        }
        /// <summary>
        /// ∫2x² dx over [0, L] is (2/3)L³.
        /// </summary>
        private static double Int_f3dd_Per_XX(Frame f, int dof)
        {
            double s = 0;
            double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;
                s += f.GetLambda(dof, i) * Xi * Xi;
            }
            s *= 2.0;
            s += (2.0 / 3.0) * f.L * f.L * f.L;
            return s;
        }
        /// <summary>
        /// ∫6x dx over [0, L] is 3L², and each section adds 6·λ·Xi.
        /// </summary>
        private static double Int_f4dd(Frame f, int dof)
        {
            double s = 0;
            double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;
                s += f.GetLambda(dof, i) * Xi;
            }
            s *= 6.0;
            s += 3 * f.L * f.L;
            return s;

        }
        private static double Int_f4dd_Per_X(Frame f, int dof)
        {
            double s = 0;
            double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;
                s += f.GetLambda(dof, i) * Xi * Xi;
            }
            s *= 6.0;
            s += 2 * f.L * f.L * f.L;
            return s;
        }
        /// <summary>
        /// ∫6x³ dx over [0, L] is 1.5·L⁴.
        /// </summary>
        private static double Int_f4dd_Per_XX(Frame f, int dof)
        {
            double s = 0;
            double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;
                s += f.GetLambda(dof, i) * Xi * Xi * Xi;
            }
            s *= 6.0;
            s += 1.5 * f.L * f.L * f.L * f.L;
            return s;
        }
        private static double Int_f3dd_per__X_meno_X1(Frame f, int dof, double X1)
        {
            double s = 0;
            double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;
                s += f.GetLambda(dof, i) * (Xi - X1);
            }
            s *= 2.0;
            s += f.L * f.L - 2 * f.L * X1;
            return s;
        }
        private static double Int_f4dd_per__X_meno_X1(Frame f, int dof, double X1)
        {
            double s = 0;
            double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;
                s += f.GetLambda(dof, i) * Xi * (Xi - X1);
            }
            s *= 6.0;
            s += 2 * f.L * f.L * f.L - 3 * f.L * f.L * X1;
            return s;
        }
        /// <summary>
        /// Integrals restricted to the span [Xm, XmPiu]. The difference of the two Gradino terms
        /// weights each section's concentrated λ by its position relative to the span ends.
        /// Example: ∫2 dx over [1, 3] is 4.
        /// </summary>
        private static double Int_f3dd_Tra_Xm_E_Xm_piu(Frame f, int dof, double Xm, double XmPiu)
        {
            double s = 0;
            double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;
                s += f.GetLambda(dof, i) * (f.Gradino((Xi - Xm), false) - f.Gradino((Xi - XmPiu), true));
            }
            s *= 2.0;
            s += 2.0 * (XmPiu - Xm);
            return s;
        }
        private static double Int_f4dd_Tra_Xm_E_Xm_piu(Frame f, int dof, double Xm, double XmPiu)
        {
            double s = 0;
            double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;
                s += f.GetLambda(dof, i) * (Xi) * (f.Gradino((Xi - Xm), false) - f.Gradino((Xi - XmPiu), true));
            }
            s *= 6.0;
            s += 3.0 * (XmPiu * XmPiu - Xm * Xm);
            return s;
        }

        private static double Int_f3dd_Per_X_Meno_Xm_Tra_Xm_E_Xm_piu(Frame f, int dof, double Xm, double XmPiu)
        {
            double s = 0;
            double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;
                s += f.GetLambda(dof, i) * (Xi - Xm) * (f.Gradino((Xi - Xm), false) - f.Gradino((Xi - XmPiu), true));
            }
            s *= 2.0;
            s += XmPiu * XmPiu - Xm * Xm - 2.0 * Xm * (XmPiu - Xm);
            return s;
        }
        private static double Int_f4dd_Per_X_Meno_Xm_Tra_Xm_E_Xm_piu(Frame f, int dof, double Xm, double XmPiu)
        {
            double s = 0;
            double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;
                s += f.GetLambda(dof, i) * (Xi) * (Xi - Xm) * (f.Gradino((Xi - Xm), false) - f.Gradino((Xi - XmPiu), true));
            }
            s *= 6.0;
            s += 2.0 * (XmPiu * XmPiu * XmPiu - Xm * Xm * Xm) - 3.0 * Xm * (XmPiu * XmPiu - Xm * Xm);
            return s;
        }
        private static double Int_f3dd_per_U_X_meno_Xm(Frame f, int dof, double Xm)
        {
            double s = 0;
            double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;
                s += f.GetLambda(dof, i) * f.Gradino((Xi - Xm), true);
            }
            s *= 2.0;
            s += 2.0 * (f.L - Xm);
            return s;
        }
        private static double Int_f4dd_per_U_X_meno_Xm(Frame f, int dof, double Xm)
        {
            double s = 0;
            double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;
                s += f.GetLambda(dof, i) * Xi * f.Gradino((Xi - Xm), true);
            }
            s *= 6.0;
            s += 3.0 * (f.L * f.L - Xm * Xm);
            return s;
        }

        private static double Int_f3dd_PER_X_meno_Xm_PER_U_X_meno_Xm(Frame f, int dof, double Xm)
        {
            double s = 0;
            double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;
                s += f.GetLambda(dof, i) * (Xi - Xm) * f.Gradino((Xi - Xm), true);
            }
            s *= 2.0;
            s += Math.Pow(f.L - Xm, 2);
            return s;
        }
        private static double Int_f4dd_PER_X_meno_Xm_PER_U_X_meno_Xm(Frame f, int dof, double Xm)
        {
            double s = 0;
            double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;
                s += f.GetLambda(dof, i) * Xi * (Xi - Xm) * f.Gradino((Xi - Xm), true);
            }
            s *= 6.0;
            s += 2.0 * Math.Pow(f.L, 3) - 3.0 * Math.Pow(f.L, 2) * Xm + Math.Pow(Xm, 3);
            return s;
        }
        private static double Int_f3dd_PER_X_meno_Xm1_PER_U_X_meno_Xm(Frame f, int dof, double Xm1, double Xm)
        {
            double s = 0;
            double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;
                s += f.GetLambda(dof, i) * (Xi - Xm1) * f.Gradino((Xi - Xm), true);
            }
            s *= 2.0;
            s += f.L * f.L - Xm * Xm - 2.0 * Xm1 * f.L + 2.0 * Xm1 * Xm;
            return s;
        }
        private static double Int_f4dd_PER_X_meno_Xm1_PER_U_X_meno_Xm(Frame f, int dof, double Xm1, double Xm)
        {
            double s = 0;
            double Xi;
            for (int i = 0; i < f.NSections; i++)
            {
                Xi = f.Xi_beta[i] * f.L;
                s += f.GetLambda(dof, i) * Xi * (Xi - Xm1) * f.Gradino((Xi - Xm), true);
            }
            s *= 6.0;
            s += 2.0 * Math.Pow(f.L, 3) - 2.0 * Xm * Xm * Xm - 3.0 * Xm1 * Math.Pow(f.L, 2) + 3.0 * Xm1 * Xm * Xm;
            return s;
        }
        /// <summary>
        /// Closed form for two sections at the element ends. K1 and K2 are the λ-augmented
        /// integrals of the shape second derivatives against a constant and a linear force.
        /// </summary>
        private static double GetThisInternalForceTwoHinges(Collections Collections, Frame f, int dof)
        {
            double F = 0;

            if (dof < 8)
            {
                double C3 = f.SDBH_Coeff(dof, 3);
                double C4 = f.SDBH_Coeff(dof, 4);
                double L1 = f.GetLambda(dof, 0);
                double L2 = f.GetLambda(dof, 1);
                double K1 = 2.0 * C3 * (f.L + L1 + L2) + C4 * (3 * f.L * f.L + 6.0 * L2 * f.L);
                double K2 = C3 * f.L * (f.L + 2.0 * L2) + C4 * f.L * f.L * (2 * f.L + 6.0 * L2);
                FrameSection sec0 = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
                FrameSection sec1 = Collections.FrameSections.Get(f.SectionKeys.Last()) as FrameSection;
                int dir = f.getDirection(dof);
                double N0 = sec0.Status.Forces[dir];
                double c2 = (sec1.Status.Forces[dir] - N0) / f.L;
                F = K1 * N0 + K2 * c2;
            }
            else if (dof == 8)
            {
                double[] d2 = new double[2];
                d2[0] = f.SDBH_Coeff(8, 5);
                d2[1] = f.SDBH_Coeff(9, 5);
                FrameSection sec0 = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
                FrameSection sec1 = Collections.FrameSections.Get(f.SectionKeys.Last()) as FrameSection;
                double N0 = sec0.Status.Forces[0], N1 = sec1.Status.Forces[0];
                double Lambda0 = f.GetLambda(DirectionEnum.X, 0);
                double Lambda1 = f.GetLambda(DirectionEnum.X, 1);
                #region Manage discontinuity for N
                // With an axial discontinuity at one end, the axial force from the other section
                // is used. With one at both ends they are averaged and held constant. Example: N0
                // = 10 and N1 = 14 give 12 at both ends, so c2 = 0.
                if (Lambda0 != 0 || Lambda1 != 0)
                {
                    if (Lambda0 == 0 && Lambda1 != 0)
                    {
                        N0 = N1;
                    }
                    else if (Lambda0 != 0 && Lambda1 == 0)
                    {
                        N1 = N0;
                    }
                    else if (Lambda0 != 0 && Lambda1 != 0)
                    {
                        N0 = (N0 + N1) / 2.0;
                        N1 = N0;
                    }
                }
                #endregion
                double c2 = (N1 - N0) / f.L;
                double[] L = new double[2];
                L[0] = f.GetLambda(DirectionEnum.X, 0);
                L[1] = f.GetLambda(DirectionEnum.X, 1);
                F = d2[0] * (f.L + L[0] + L[1]) * N0 + d2[0] * ((f.L * f.L / 2) + L[1] * f.L) * c2;
            }
            else if (dof == 9)
            {
                double[] d2 = new double[2];
                d2[0] = f.SDBH_Coeff(8, 5);
                d2[1] = f.SDBH_Coeff(9, 5);
                FrameSection sec0 = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
                FrameSection sec1 = Collections.FrameSections.Get(f.SectionKeys.Last()) as FrameSection;
                double N0 = sec0.Status.Forces[0], N1 = sec1.Status.Forces[0];
                double Lambda0 = f.GetLambda(DirectionEnum.X, 0);
                double Lambda1 = f.GetLambda(DirectionEnum.X, 1);
                #region Manage discontinuity for N
                if (Lambda0 != 0 || Lambda1 != 0)
                {
                    if (Lambda0 == 0 && Lambda1 != 0)
                    {
                        N0 = N1;
                    }
                    else if (Lambda0 != 0 && Lambda1 == 0)
                    {
                        N1 = N0;
                    }
                    else if (Lambda0 != 0 && Lambda1 != 0)
                    {
                        N0 = (N0 + N1) / 2.0;
                        N1 = N0;
                    }
                }
                #endregion
                double c2 = (N1 - N0) / f.L;
                double[] L = new double[2];
                L[0] = f.GetLambda(DirectionEnum.X, 0);
                L[1] = f.GetLambda(DirectionEnum.X, 1);
                F = d2[1] * (f.L + L[0] + L[1]) * N0 + d2[1] * ((f.L * f.L / 2) + L[1] * f.L) * c2;

            }
            else if (dof == 10)
            {
                F = (f.Status.K.Read(10, 10) * f.Status.U[10]) + (f.Status.K.Read(10, 11) * f.Status.U[11]);
            }
            else if (dof == 11)
            {
                F = (f.Status.K.Read(11, 10) * f.Status.U[10]) + (f.Status.K.Read(11, 11) * f.Status.U[11]);
            }
            if (Math.Abs(F) < 0.0000001)
            {
                F = 0;
            }
            return F;
        }

        private static double Get_B(Collections Collections, Frame f, FrameSection s1, FrameSection s2, TypeLoadEnum TypeLoad, DirectionEnum dir)
        {
            return 0;
        }

        /// <summary>
        /// Dof index for a load type, direction and end. Axial, Torsion and unknown types return 0,
        /// which is also a valid dof index.
        /// </summary>
        private static int GetDofIndex(int nodo, TypeLoadEnum TypeLoad, DirectionEnum dir)
        {
            int index = 0;
            switch (TypeLoad)
            {
                case TypeLoadEnum.Flex:
                    switch (dir)
                    {
                        case DirectionEnum.X:
                            if (nodo == 0)
                            {
                                index = 8;
                            }
                            else
                            {
                                index = 9;
                            }
                            break;
                        case DirectionEnum.Y:
                            if (nodo == 0)
                            {
                                index = 0;
                            }
                            else
                            {
                                index = 2;
                            }
                            break;
                        case DirectionEnum.Z:
                            if (nodo == 0)
                            {
                                index = 4;
                            }
                            else
                            {
                                index = 5;
                            }
                            break;
                    }
                    break;

                case TypeLoadEnum.Flex2:
                    switch (dir)
                    {
                        case DirectionEnum.X:
                            if (nodo == 0)
                            {
                                index = 10;
                            }
                            else
                            {
                                index = 11;
                            }
                            break;
                        case DirectionEnum.Y:
                            if (nodo == 0)
                            {
                                index = 5;
                            }
                            else
                            {
                                index = 7;
                            }
                            break;
                        case DirectionEnum.Z:
                            if (nodo == 0)
                            {
                                index = 1;
                            }
                            else
                            {
                                index = 3;
                            }
                            break;
                    }
                    break;

                case TypeLoadEnum.Force:
                    break;
                case TypeLoadEnum.Torsion:
                    break;
                default:
                    break;
            }
            return index;
        }
        private static double Get_F3_int(Collections Collections, Frame f, FrameSection s1, FrameSection s2, DirectionEnum dir)
        {
            double F = 0;

            FrameSection secx0;
            FrameSection secx1;
            for (int i = 0; i < f.NSections; i++)
            {
                secx0 = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                secx1 = Collections.FrameSections.Get(f.SectionKeys[i + 1]) as FrameSection;
                F += f.GetLambda(dir, i) * f.GradinoRange(secx0.X, s1.X, s2.X);
                if ((s2.Abscissa == f.L) && (i == f.NSections - 1))
                {
                    F += f.GetLambda(dir, i + 1);
                }

            }
            F *= 2.0;
            F += 2.0 * (s2.X - s1.X);

            return F;
        }
        private static double Get_F4_int(Collections Collections, Frame f, FrameSection s1, FrameSection s2, DirectionEnum dir)
        {
            double F = 0;

            FrameSection secx0;
            FrameSection secx1;
            for (int i = 0; i < f.NSections; i++)
            {
                secx0 = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                secx1 = Collections.FrameSections.Get(f.SectionKeys[i + 1]) as FrameSection;
                F += f.GetLambda(dir, i) * secx0.X * f.GradinoRange(secx0.X, s1.X, s2.X);
                if ((s2.Abscissa == f.L) && (i == f.NSections - 1))
                {
                    F += f.GetLambda(dir, i + 1) * secx1.X;
                }

            }
            F *= 6.0;
            F += 3.0 * (Operations.sq(s2.X) - Operations.sq(s1.X));

            return F;
        }
        private static double Get_F3_X_int(Collections Collections, Frame f, FrameSection s1, FrameSection s2, DirectionEnum dir)
        {
            double F = 0;

            FrameSection secx0;
            FrameSection secx1;
            for (int i = 0; i < f.NSections; i++)
            {
                secx0 = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                secx1 = Collections.FrameSections.Get(f.SectionKeys[i + 1]) as FrameSection;
                F += f.GetLambda(dir, i) * secx0.X * f.GradinoRange(secx0.X, s1.X, s2.X);
                if ((s2.Abscissa == f.L) && (i == f.NSections - 1))
                {
                    F += f.GetLambda(dir, i + 1) * secx1.X;
                }

            }
            F *= 2.0;
            F += (Operations.sq(s2.X) - Operations.sq(s1.X));

            return F;
        }
        private static double Get_F4_X_int(Collections Collections, Frame f, FrameSection s1, FrameSection s2, DirectionEnum dir)
        {
            double F = 0;

            FrameSection secx0;
            FrameSection secx1;
            for (int i = 0; i < f.NSections; i++)
            {
                secx0 = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                secx1 = Collections.FrameSections.Get(f.SectionKeys[i + 1]) as FrameSection;
                F += f.GetLambda(dir, i) * Math.Pow(secx0.X, 2) * f.GradinoRange(secx0.X, s1.X, s2.X);
                if ((s2.Abscissa == f.L) && (i == f.NSections - 1))
                {
                    F += f.GetLambda(dir, i + 1) * Math.Pow(secx1.X, 2);
                }

            }
            F *= 6.0;
            F += 2.0 * (Math.Pow(s2.X, 3) - Math.Pow(s1.X, 3));

            return F;
        }
        /// <summary>
        /// Linear interpolation of a section force between the two sections bracketing x. The first
        /// matching pair wins, so x exactly on an interior section uses the left pair. It returns 0
        /// when x is outside the sections or the load type is Axial or Torsion.
        /// </summary>
        private static double GetSectionForce(Collections Collections, Frame f, TypeLoadEnum TypeLoad, DirectionEnum dir, double x)
        {
            double Q = 0.0;
            FrameSection s1;
            FrameSection s2;
            for (int i = 0; i < f.NSections - 1; i++)
            {
                s1 = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                s2 = Collections.FrameSections.Get(f.SectionKeys[i + 1]) as FrameSection;

                if (s1.Abscissa <= x && x <= s2.Abscissa)
                {
                    switch (TypeLoad)
                    {
                        case TypeLoadEnum.Torsion:
                            break;
                        case TypeLoadEnum.Force:
                            break;
                        case TypeLoadEnum.Flex:

                            switch (dir)
                            {
                                case DirectionEnum.X:
                                    Q = Interpola(s1.Abscissa, s1.Status.Get_N(), s2.Abscissa, s2.Status.Get_N(), x);
                                    return Q;
                                case DirectionEnum.Y:
                                    Q = Interpola(s1.Abscissa, s1.Status.Get_Vy(), s2.Abscissa, s2.Status.Get_Vy(), x);
                                    return Q;
                                case DirectionEnum.Z:
                                    Q = Interpola(s1.Abscissa, s1.Status.Get_Vz(), s2.Abscissa, s2.Status.Get_Vz(), x);
                                    return Q;
                                default:
                                    break;
                            }
                            break;
                        case TypeLoadEnum.Flex2:
                            switch (dir)
                            {
                                case DirectionEnum.X:
                                    Q = Interpola(s1.Abscissa, s1.Status.Get_Mt(), s2.Abscissa, s2.Status.Get_Mt(), x);
                                    return Q;
                                case DirectionEnum.Y:
                                    Q = Interpola(s1.Abscissa, s1.Status.Get_My(), s2.Abscissa, s2.Status.Get_My(), x);
                                    return Q;
                                case DirectionEnum.Z:
                                    Q = Interpola(s1.Abscissa, s1.Status.Get_Mz(), s2.Abscissa, s2.Status.Get_Mz(), x);
                                    return Q;
                                default:
                                    break;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            return Q;
        }
        /// <summary>
        /// Example: (0, 10) and (2, 14) at x = 0.5 give 11. Equal x1 and x2 divide by zero.
        /// </summary>
        private static double Interpola(double x1, double y1, double x2, double y2, double x)
        {
            return y1 + (y2 - y1) / (x2 - x1) * (x - x1);
        }

        /// <summary>
        /// Returns only the slope; x is not used.
        /// </summary>
        private static double InterpolaRatio(double x1, double y1, double x2, double y2, double x)
        {
            return (y2 - y1) / (x2 - x1);
        }

        private static double GetSectionForceRatio(Collections Collections, Frame f, TypeLoadEnum TypeLoad, DirectionEnum dir, double x)
        {
            double Q = 0.0;
            FrameSection s1;
            FrameSection s2;
            for (int i = 0; i < f.NSections - 1; i++)
            {
                s1 = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                s2 = Collections.FrameSections.Get(f.SectionKeys[i + 1]) as FrameSection;

                if (s1.Abscissa <= x && x <= s2.Abscissa)
                {
                    switch (TypeLoad)
                    {
                        case TypeLoadEnum.Torsion:
                            break;
                        case TypeLoadEnum.Force:
                            break;
                        case TypeLoadEnum.Flex:

                            switch (dir)
                            {
                                case DirectionEnum.X:
                                    Q = InterpolaRatio(s1.Abscissa, s1.Status.Get_N(), s2.Abscissa, s2.Status.Get_N(), x);
                                    return Q;
                                case DirectionEnum.Y:
                                    Q = InterpolaRatio(s1.Abscissa, s1.Status.Get_Vy(), s2.Abscissa, s2.Status.Get_Vy(), x);
                                    return Q;
                                case DirectionEnum.Z:
                                    Q = InterpolaRatio(s1.Abscissa, s1.Status.Get_Vz(), s2.Abscissa, s2.Status.Get_Vz(), x);
                                    return Q;
                                default:
                                    break;
                            }
                            break;
                        case TypeLoadEnum.Flex2:
                            switch (dir)
                            {
                                case DirectionEnum.X:
                                    Q = InterpolaRatio(s1.Abscissa, s1.Status.Get_Mt(), s2.Abscissa, s2.Status.Get_Mt(), x);
                                    return Q;
                                case DirectionEnum.Y:
                                    Q = InterpolaRatio(s1.Abscissa, s1.Status.Get_My(), s2.Abscissa, s2.Status.Get_My(), x);
                                    return Q;
                                case DirectionEnum.Z:
                                    Q = InterpolaRatio(s1.Abscissa, s1.Status.Get_Mz(), s2.Abscissa, s2.Status.Get_Mz(), x);
                                    return Q;
                                default:
                                    break;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            return Q;
        }

        /// <summary>
        /// TbetaZ[i] measures how much section i has softened in bending. It equals max(0, (EI0 −
        /// EI)/EI · Lp/L), and it is set to zero while the step curvature magnitude is below
        /// tollEI/1e5 = 1e-8. Example: EI0 = 100, EI = 25 and Lp/L = 0.1 give 3 · 0.1 = 0.3. The
        /// max keeps the value from going negative if the tangent stiffness exceeds the initial
        /// one.
        /// </summary>
        private static void UpdateBetaParameters(Collections Collections, Frame f, int step, int iteration)
        {
            bool mt0 = false;
            double eisy;
            double eiy0;
            double esy;
            double EI_eps;
            FrameSection s_i;
            for (int i = 0; i < f.NSections; i++)
            {
                s_i = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                double epsx = s_i.Status.CumulatedStepDeformations[0];
                double kappay = s_i.Status.CumulatedStepDeformations[1];
                double kappaz = s_i.Status.CumulatedStepDeformations[2];
                EI_eps = tollEI / 100000.0;
                if (Math.Abs(kappaz) < EI_eps)
                {
                    f.TbetaZ[i] = 0.0;
                }
                else
                {
                    eiy0 = s_i.GetEIz0();
                    eisy = s_i.GetEIz();
                    esy = s_i.GetESz();
                    double pheatStar = eisy;
                    if (mt0 && kappaz != 0)
                    {
                        pheatStar = pheatStar + esy * (epsx / kappaz);
                    }
                    f.TbetaZ[i] = Math.Max(0.0, ((eiy0 - pheatStar) / pheatStar) * (f.Lp / f.L));
                }
            }

            // BetaStar and the shape functions are recomputed only on iterations 1–20 and on 30,
            // 40, 60 and 80. Between those iterations the hinge layout stays frozen.
            if (iteration <= 20 || iteration == 30 || iteration == 40 || iteration == 60 || iteration == 80)
            {
                f.UpdateBetaStar();

                for (int i = 0; i < f.NSections; i++)
                {
                    s_i = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                    f.ComputeShapeFunctions(s_i);
                }
            }


        }

        /// <summary>
        /// Dispatches on the beam theory. Any other theory leaves the sections unchanged.
        /// </summary>
        public static void SectionAnalysis(Collections Collections, Frame f, double IncrMult, bool FirstInternalIteration, bool FirstIteration, double mu, bool linesearch, int itera)
        {
            #region Main code SD
            if (f.BeamTheory == TypeBeamEnum.SDBH)
            {
                SectionAnalysisSDBH(Collections, f, IncrMult, FirstInternalIteration, mu, linesearch);
            }
            else if (f.BeamTheory == TypeBeamEnum.SDBH2)
            {
                SectionAnalysisSDBH2(Collections, f, IncrMult, FirstInternalIteration, FirstIteration, mu, linesearch);
            }
            else if (f.BeamTheory == TypeBeamEnum.SDBH3)
            {
                SectionAnalysisSDBH3(Collections, f, IncrMult, FirstInternalIteration, FirstIteration, mu, linesearch, itera);
            }
            #endregion
        }



        private static void SectionAnalysisSDBH(Collections Collections, Frame f, double IncrMult, bool PrimaIterazione, double mu, bool linesearch)
        {
            FrameSection s_i;
            double pru1 = 0;
            double pru2 = 0;
            double s = 0;
            double[] fd1, fd2;
            double[] fsx1, fsx2;
            double[] fdx1, fdx2;
            for (int i = 0; i < f.NSections; i++)
            {
                s_i = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                double dres = 0;
                // Each section owns a segment of length Length: [0, Length] at the start, [L −
                // Length, L] at the end, and centred on the abscissa elsewhere. Strains are the
                // differences of shape functions across that segment divided by Length, giving the
                // average over the segment.
                if (s_i.Abscissa == 0)
                {
                    f.ComputeShapeFunctions(s_i, s_i.Abscissa, out fd1, out fsx1, out fdx1);
                    f.ComputeShapeFunctions(s_i, s_i.Abscissa + s_i.Length, out fd2, out fsx2, out fdx2);
                }
                else if (s_i.Abscissa == f.L)
                {
                    f.ComputeShapeFunctions(s_i, s_i.Abscissa - s_i.Length, out fd1, out fsx1, out fdx1);
                    f.ComputeShapeFunctions(s_i, s_i.Abscissa, out fd2, out fsx2, out fdx2);
                }
                else
                {
                    f.ComputeShapeFunctions(s_i, s_i.Abscissa - s_i.Length / 2.0, out fd1, out fsx1, out fdx1);
                    f.ComputeShapeFunctions(s_i, s_i.Abscissa + s_i.Length / 2.0, out fd2, out fsx2, out fdx2);
                }
                #region Calcolo incremento deformazioni
                if (PrimaIterazione)
                {
                    for (int it = 0; it < 4; it++)
                    {
                        if (it == 0)
                        {
                            // Axial strain comes from the change of the axial shape functions
                            // (dofs 8, 9) across the segment.
                            double correctMom = (fsx2[8] - fsx1[8]) * f.Status.dU[8] + (fsx2[9] - fsx1[9]) * f.Status.dU[9];
                            s_i.Status.DeltaDeformations[it] = correctMom / s_i.Length;
                        }
                        else if (it < 3)
                        {
                            double pr1 = 0;
                            double pr2 = 0;
                            for (int ind = 0; ind < 12; ind++)
                            {
                                pr1 += s_i.ReadNrot(fdx1, it, ind) * f.Status.dU[ind];
                                pr2 += s_i.ReadNrot(fdx2, it, ind) * f.Status.dU[ind];
                            }
                            double correctMom = pr2 - pr1;

                            s_i.Status.DeltaDeformations[it] = correctMom / s_i.Length;
                        }
                        else
                        {
                            // Torsion uses the B row directly, with no division by Length.
                            double correctMom = s_i.ReadB(3, 10) * f.Status.dU[10] + s_i.ReadB(3, 11) * f.Status.dU[11];
                            s_i.Status.DeltaDeformations[it] = correctMom;
                        }

                        // The element-load contribution is added to every strain component, and
                        // the total increment is accumulated into the section deformations.
                        s_i.Status.DeltaDeformations[it] += f.ComputeBq(it, s_i, IncrMult);
                        s_i.Status.Deformations[it] += s_i.Status.DeltaDeformations[it];
                    }
                    s_i.Status.CumulatedStepDeformations[0] += s_i.Status.DeltaDeformations[0];
                    s_i.Status.CumulatedStepDeformations[1] += s_i.Status.DeltaDeformations[1];
                    s_i.Status.CumulatedStepDeformations[2] += s_i.Status.DeltaDeformations[2];

                    s_i.updateDomain(f);

                }
                else if (s_i.FrameSectionType == FrameSectionTypeEnum.Fiber) //Se no prima iterazione
                {
                    dres = f.Compute_EpsP(s_i);
                    dres *= mu;
                    s = dres * s_i.Length;

                    if (linesearch)
                    {
                        double[] default_defs = s_i.Status.Deformations.Clone() as double[];
                        default_defs[0] += dres;
                        ((FiberFrameSection)s_i).updateDomain(ref f, default_defs);
                    }
                    else
                    {
                        s_i.Status.DeltaDeformations[0] += dres;
                        s_i.Status.Deformations[0] += dres;
                        s_i.Status.CumulatedStepDeformations[0] += dres;

                        s_i.updateDomain(f);
                    }

                }

                #endregion
                #region Update Displacements and rotations
                if (PrimaIterazione)
                {
                    double y, z;
                    y = 0;
                    z = 0;
                    Nullable<double> dy;
                    dy = default(Nullable<double>);
                    // At the element end the displacement is taken 0.001 inside the element.
                    // Elsewhere the null arrays make ReadN and ReadNrot use their own defaults.
                    if (s_i.Abscissa == f.L)
                    {
                        dy = new Double?(s_i.Abscissa - 0.001);
                        f.ComputeShapeFunctions(s_i, (double)dy, out fd2, out fsx2, out fdx2);
                    }
                    else
                    {
                        fsx2 = null;
                        fdx2 = null;
                    }
                    for (int it = 0; it < 3; it = it + 1)
                    {
                        y = 0;
                        z = 0;
                        for (int ind = 0; ind < 12; ind++)
                        {
                            y += s_i.ReadN(it, ind, fsx2) * f.Status.dU[ind];
                            z += s_i.ReadNrot(it, ind, fdx2) * f.Status.dU[ind];
                        }
                        y += f.ComputeNq(it, s_i, IncrMult, dy);
                        z += f.ComputeNq_rot(it, s_i, IncrMult, dy);
                        s_i.Status.DisplacementsSx[it] += y;
                        s_i.Status.RotationsSx[it] += z;
                    } 
                    #endregion
                }
            }
            var diff = Math.Abs(f.Status.U[8]- f.Status.U[9]);
        }

        private static void SectionAnalysisSDBH2(Collections Collections, Frame f, double IncrMult, bool FirstInternalIteration, bool FirstIteration, double mu, bool linesearch)
        {
            FrameSection s_i;
            double[] fd2;
            double[] fsx2;
            double[] fdx2;
            double[] fd1;
            double[] fsx1;
            double[] fdx1;
            double y, z;
            for (int i = 0; i < f.NSections; i++)
            {
                s_i = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                if (FirstInternalIteration)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        s_i.Status.DeltaDeformations[j] = 0;
                        for (int ind = 0; ind < 12; ind++)
                        {
                            s_i.Status.DeltaDeformations[j] += s_i.ReadB(j, ind) * f.Status.dU[ind];
                        }
                        if (FirstIteration)
                        {
                            double pp = f.ComputeBq(j, s_i, IncrMult);
                            s_i.Status.DeltaDeformations[j] += pp;
                        }

                        // Extra strain from a concentrated axial discontinuity at this section.
                        // The axial end-displacement increments are weighted by the SDBH
                        // coefficients and scaled by Lambda/Lp. Sections with Lambda ≤ 0 get no
                        // term.
                        if (j == 0)
                        {
                            double L = f.GetLambda(DirectionEnum.X, i);
                            if (L > 0)
                            {
                                double[] d2 = new double[2];
                                d2[0] = f.SDBH_Coeff(8, 5);
                                d2[1] = f.SDBH_Coeff(9, 5);
                                double n0 = f.Status.dU[8];
                                double n1 = f.Status.dU[9];
                                double pru = (d2[0] * n0 + d2[1] * n1) * L / f.Lp;
                                s_i.Status.DeltaDeformations[1] += pru;
                            }
                        }
                        else if (j == 2)
                        {
                            double L = f.GetLambda(DirectionEnum.Z, i);
                            if (L > 0)
                            {
                                double[] d2 = new double[4];
                                double[] d4 = new double[4];
                                for (int ind = 0; ind < 4; ind++)
                                {
                                    d2[ind] = f.SDBH_Coeff(ind, 3);
                                    d4[ind] = f.SDBH_Coeff(ind, 4);
                                }
                                double n0 = f.Status.dU[0];
                                double n1 = f.Status.dU[1];
                                double n2 = f.Status.dU[2];
                                double n3 = f.Status.dU[3];
                                double pru = (((d2[0] * n0 + d2[1] * n1 + d2[2] * n2 + d2[3] * n3) * (2 * L)) + ((d4[0] * n0 + d4[1] * n1 + d4[2] * n2 + d4[3] * n3) * (6 * L * s_i.Abscissa))) / f.Lp;

                                s_i.Status.DeltaDeformations[j] += pru;
                            }
                        }
                        else if (j == 1)
                        {
                            double L = f.GetLambda(DirectionEnum.Y, i);
                            if (L > 0)
                            {
                                int oo = 4;

                                double[] d2 = new double[4];
                                double[] d4 = new double[4];
                                for (int ind = 0; ind < 4; ind++)
                                {
                                    d2[ind] = f.SDBH_Coeff(ind + oo, 3);
                                    d4[ind] = f.SDBH_Coeff(ind + oo, 4);
                                }
                                double n0 = f.Status.dU[oo];
                                double n1 = f.Status.dU[1 + oo];
                                double n2 = f.Status.dU[2 + oo];
                                double n3 = f.Status.dU[3 + oo];
                                double pru = (((d2[0] * n0 + d2[1] * n1 + d2[2] * n2 + d2[3] * n3) * (2 * L)) + ((d4[0] * n0 + d4[1] * n1 + d4[2] * n2 + d4[3] * n3) * (6 * L * s_i.Abscissa))) / f.Lp;

                                s_i.Status.DeltaDeformations[3] += pru;
                            }
                        }
                        s_i.Status.Deformations[j] += s_i.Status.DeltaDeformations[j];

                    }

                    s_i.Status.CumulatedStepDeformations[0] += s_i.Status.DeltaDeformations[0];
                    s_i.Status.CumulatedStepDeformations[1] += s_i.Status.DeltaDeformations[1];
                    s_i.Status.CumulatedStepDeformations[2] += s_i.Status.DeltaDeformations[2];

                    s_i.updateDomain(f);
                }
                else
                {
                    // Axial correction for the passes after the first. With two sections, each one
                    // moves by half of the jump Pn[1] divided by the initial axial stiffness EAo,
                    // in opposite directions. Example: N0 = 10 and N1 = 12 give Pn[1] = 2. Section
                    // 0 then gains 1/EAo of strain and section 1 loses 1/EAo, which at stiffness
                    // EAo brings both to 11.
                    double dres = 0;
                    if (f.NSections == 2)
                    {
                        FrameSection s_0 = Collections.FrameSections.Get(f.SectionKeys[0]) as FrameSection;
                        double EAx_0 = f.EAo;
                        double pru2 = f.Pn[1];

                        if (i == 0)
                        {
                            dres = pru2 / 2 / EAx_0;
                        }
                        else
                        {
                            dres = -pru2 / 2 / EAx_0;
                        }
                    }
                    else
                    {
                        // With more sections, each section is pushed towards the mean axial force
                        // Nmedio computed by the last ComputeEquivalentAxialLoad2 call. The
                        // required strain is estimated with the initial stiffness EAo. Example:
                        // Nmedio = 11, N = 12 and EAo = 1000 give −0.001.
                        dres = (f.Nmedio - s_i.Status.Get_N()) / f.EAo;
                    }


                    // mu scales the correction so a damped or trial step can be taken; mu = 1
                    // leaves it unchanged.
                    if (mu != 1)
                    {
                        dres *= mu;
                    }
                    // In line search the correction is tried on a copy of the deformations, so the
                    // stored strain state is not modified. This path casts to FiberFrameSection,
                    // so it requires a fiber section.
                    if (linesearch)
                    {
                        double[] default_defs = s_i.Status.Deformations.Clone() as double[];
                        default_defs[0] += dres;
                        ((FiberFrameSection)s_i).updateDomain(ref f, default_defs);
                    }
                    else
                    {
                        s_i.Status.DeltaDeformations[0] += dres;

                        s_i.Status.Deformations[0] += dres;
                        s_i.Status.CumulatedStepDeformations[0] += dres;

                        s_i.updateDomain(f);
                    }


                }

                #region Update Displacements and rotations
                // Displacements and rotations are evaluated 0.001 to the left (Sx) and right (Dx)
                // of the section, so both sides of a discontinuity are captured. At the element
                // ends the exact abscissa is used, so no point falls outside [0, L].
                if (FirstInternalIteration)
                {
                    #region Calcolo del segmento Il; la fine dell'element
                    y = 0;
                    z = 0;
                    Nullable<double> dys1 = 0;

                    if (s_i.Abscissa == 0)
                    {
                        dys1 = new Double?(s_i.Abscissa);
                    }
                    else
                    {
                        dys1 = new Double?(s_i.Abscissa - 0.001);
                    }
                    f.ComputeShapeFunctions(s_i, (double)dys1, out fd2, out fsx2, out fdx2);
                    for (int it = 0; it < 3; it = it + 1)
                    {
                        y = 0;
                        z = 0;
                        for (int ind = 0; ind < 12; ind++)
                        {
                            y += s_i.ReadN(it, ind, fsx2) * f.Status.dU[ind];
                            z += s_i.ReadNrot(it, ind, fdx2) * f.Status.dU[ind];
                        }
                        y += f.ComputeNq(it, s_i, IncrMult, (double)dys1);
                        z += f.ComputeNq_rot(it, s_i, IncrMult, (double)dys1);
                        s_i.Status.DisplacementsSx[it] += y;
                        s_i.Status.RotationsSx[it] += z;
                    }
                    #region Calcolo del segmento Id; l'inizio dell'element
                    y = 0;
                    z = 0;
                    Nullable<double> dys2 = 0;
                    if (s_i.Abscissa == f.L)
                    {
                        dys2 = new Double?(s_i.Abscissa);
                    }
                    else
                    {
                        dys2 = new Double?(s_i.Abscissa + 0.001);
                    }
                    f.ComputeShapeFunctions(s_i, (double)dys2, out fd1, out fsx1, out fdx1);
                    for (int it = 0; it < 3; it = it + 1)
                    {
                        y = 0;
                        z = 0;
                        for (int ind = 0; ind < 12; ind++)
                        {
                            y += s_i.ReadN(it, ind, fsx1) * f.Status.dU[ind];
                            z += s_i.ReadNrot(it, ind, fdx1) * f.Status.dU[ind];
                        }
                        y += f.ComputeNq(it, s_i, IncrMult, (double)dys2);
                        z += f.ComputeNq_rot(it, s_i, IncrMult, (double)dys2);
                        s_i.Status.DisplacementsDx[it] += y;
                        s_i.Status.RotationsDx[it] += z;
                    } 
                    #endregion
                    #endregion
                }
                #endregion
            }
        }

        private static void SectionAnalysisSDBH3(Collections Collections, Frame f, double IncrMult, bool FirstInternalIteration, bool FirstIteration, double mu, bool linesearch, int itera)
        {
            FrameSection s_i;
            for (int i = 0; i < f.NSections; i++)
            {
                s_i = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                if (FirstInternalIteration)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        s_i.Status.DeltaDeformations[j] = 0;
                        for (int ind = 0; ind < 12; ind++)
                        {
                            s_i.Status.DeltaDeformations[j] += s_i.ReadB(j, ind) * f.Status.dU[ind];
                        }

                        // The previous element-load strain is removed before the new one is added.
                        // The load term is thus replaced rather than summed again on each pass,
                        // and DeltaDeformationsExternalLoads keeps the value used this time.
                        s_i.Status.DeltaDeformations[j] -= s_i.Status.DeltaDeformationsExternalLoads[j];
                        s_i.Status.DeltaDeformationsExternalLoads[j] = f.ComputeBq(j, s_i, IncrMult);
                        s_i.Status.DeltaDeformations[j] += s_i.Status.DeltaDeformationsExternalLoads[j];

                        if (j == 0)
                        {
                            double L = f.GetLambda(DirectionEnum.X, i);
                            if (L > 0)
                            {
                                double[] d2 = new double[2];
                                d2[0] = f.SDBH_Coeff(8, 5);
                                d2[1] = f.SDBH_Coeff(9, 5);
                                double n0 = f.Status.dU[8];
                                double n1 = f.Status.dU[9];
                                double pru = (d2[0] * n0 + d2[1] * n1) * L / f.Lp;
                                s_i.Status.DeltaDeformations[1] += pru;
                            }
                        }
                        else if (j == 2)
                        {
                            double L = f.GetLambda(DirectionEnum.Z, i);
                            if (L > 0)
                            {
                                double[] d2 = new double[4];
                                double[] d4 = new double[4];
                                for (int ind = 0; ind < 4; ind++)
                                {
                                    d2[ind] = f.SDBH_Coeff(ind, 3);
                                    d4[ind] = f.SDBH_Coeff(ind, 4);
                                }
                                double n0 = f.Status.dU[0];
                                double n1 = f.Status.dU[1];
                                double n2 = f.Status.dU[2];
                                double n3 = f.Status.dU[3];
                                double pru = (((d2[0] * n0 + d2[1] * n1 + d2[2] * n2 + d2[3] * n3) * (2 * L)) + ((d4[0] * n0 + d4[1] * n1 + d4[2] * n2 + d4[3] * n3) * (6 * L * s_i.Abscissa))) / f.Lp;

                                s_i.Status.DeltaDeformations[j] += pru;
                            }
                        }
                        else if (j == 1)
                        {
                            double L = f.GetLambda(DirectionEnum.Y, i);
                            if (L > 0)
                            {
                                int oo = 4;

                                double[] d2 = new double[4];
                                double[] d4 = new double[4];
                                for (int ind = 0; ind < 4; ind++)
                                {
                                    d2[ind] = f.SDBH_Coeff(ind + oo, 3);
                                    d4[ind] = f.SDBH_Coeff(ind + oo, 4);
                                }
                                double n0 = f.Status.dU[oo];
                                double n1 = f.Status.dU[1 + oo];
                                double n2 = f.Status.dU[2 + oo];
                                double n3 = f.Status.dU[3 + oo];
                                double pru = (((d2[0] * n0 + d2[1] * n1 + d2[2] * n2 + d2[3] * n3) * (2 * L)) + ((d4[0] * n0 + d4[1] * n1 + d4[2] * n2 + d4[3] * n3) * (6 * L * s_i.Abscissa))) / f.Lp;

                                s_i.Status.DeltaDeformations[3] += pru;
                            }
                        }
                        s_i.Status.Deformations[j] += s_i.Status.DeltaDeformations[j];
                    }

                    s_i.Status.CumulatedStepDeformations[0] += s_i.Status.DeltaDeformations[0];
                    s_i.Status.CumulatedStepDeformations[1] += s_i.Status.DeltaDeformations[1];
                    s_i.Status.CumulatedStepDeformations[2] += s_i.Status.DeltaDeformations[2];

                    s_i.updateDomain(f);
                }
                else
                {
                    double epsx = 0;
                    epsx = f.EpsP_SDBH(f.Xi_beta[i], f.BetaStarX, f.Pn);
                    if (mu != 1)
                    {
                        epsx *= mu;
                    }
                    if (linesearch)
                    {
                        double[] default_defs = s_i.Status.Deformations.Clone() as double[];
                        default_defs[0] += epsx;
                        ((FiberFrameSection)s_i).updateDomain(ref f, default_defs);
                    }
                    else
                    {
                        s_i.Status.DeltaDeformations[0] += epsx;
                        s_i.Status.Deformations[0] += epsx;
                        s_i.Status.CumulatedStepDeformations[0] += epsx;
                        s_i.updateDomain(f);
                    }


                }

                #region Update Displacements and rotations
                if (FirstInternalIteration)
                {
                    double[] fd2;
                    double[] fsx2;
                    double[] fdx2;
                    double[] fd1;
                    double[] fsx1;
                    double[] fdx1;
                    double y, z;
                    #region Calcolo del segmento Il; la fine dell'element
                    y = 0;
                    z = 0;
                    Nullable<double> dys1 = 0;

                    if (s_i.Abscissa == 0)
                    {
                        dys1 = new Double?(s_i.Abscissa);
                    }
                    else
                    {
                        dys1 = new Double?(s_i.Abscissa - 0.001);
                    }
                    f.ComputeShapeFunctions(s_i, (double)dys1, out fd2, out fsx2, out fdx2);
                    for (int it = 0; it < 3; it = it + 1)
                    {
                        y = 0;
                        z = 0;
                        for (int ind = 0; ind < 12; ind++)
                        {
                            y += s_i.ReadN(it, ind, fsx2) * f.Status.dU[ind];
                            z += s_i.ReadNrot(it, ind, fdx2) * f.Status.dU[ind];
                        }
                        s_i.Status.DisplacementsSx[it] += y;
                        s_i.Status.RotationsSx[it] += z;
                    }
                    #region Calcolo del segmento Id; l'inizio dell'element
                    y = 0;
                    z = 0;
                    Nullable<double> dys2 = 0;
                    if (s_i.Abscissa == f.L)
                    {
                        dys2 = new Double?(s_i.Abscissa);
                    }
                    else
                    {
                        dys2 = new Double?(s_i.Abscissa + 0.001);
                    }
                    f.ComputeShapeFunctions(s_i, (double)dys2, out fd1, out fsx1, out fdx1);
                    for (int it = 0; it < 3; it = it + 1)
                    {
                        y = 0;
                        z = 0;
                        for (int ind = 0; ind < 12; ind++)
                        {
                            y += s_i.ReadN(it, ind, fsx1) * f.Status.dU[ind];
                            z += s_i.ReadNrot(it, ind, fdx1) * f.Status.dU[ind];
                        }
                        s_i.Status.DisplacementsDx[it] += y;
                        s_i.Status.RotationsDx[it] += z;
                    }
                    #endregion
                    #endregion
                }
                #endregion
            }
        }

        /// <summary>
        /// Applies force and deformations from element loads to section (they can be picked later).
        /// This method should be applied only when no nonlinear analysis is present.
        /// </summary>
        public static void ApplyElementLoadToSection(Collections Collections, Frame f, double Mult, double IncrMult)
        {
            for (int i = 0; i < f.NSections; i++)
            {
                FrameSection s_i = (FrameSection)Collections.FrameSections.Get(f.SectionKeys[i]);
                if (s_i.Status.ForcesLast == null)
                {
                    s_i.Status.ForcesLast = new double[s_i.Status.Forces.Length];
                }
                for (int j = 0; j < s_i.Status.Forces.Length; j++)
                {
                    s_i.Status.ForcesLast[j] = s_i.Status.Forces[j];
                }

                #region update sections
                // DeltaDeformations is overwritten with the load strain, not added to, so any
                // earlier increment in this call is discarded.
                for (int j = 0; j < 4; j++)
                {
                    double dgi = f.ComputeBq(j, s_i, IncrMult);

                    s_i.Status.DeltaDeformationsExternalLoads[j] = dgi;

                    s_i.Status.DeltaDeformations[j] = dgi;


                    if (j == 0)
                    {
                        double L = f.GetLambda(DirectionEnum.X, i);
                        if (L > 0)
                        {
                            double[] d2 = new double[2];
                            d2[0] = f.SDBH_Coeff(8, 5);
                            d2[1] = f.SDBH_Coeff(9, 5);
                            double n0 = f.Status.dU[8];
                            double n1 = f.Status.dU[9];
                            double pru = (d2[0] * n0 + d2[1] * n1) * L / f.Lp;
                            s_i.Status.DeltaDeformations[1] += pru;
                        }

                    }
                    else if (j == 2)
                    {
                        double L = f.GetLambda(DirectionEnum.Z, i);
                        if (L > 0)
                        {
                            double[] d2 = new double[4];
                            double[] d4 = new double[4];
                            for (int ind = 0; ind < 4; ind++)
                            {
                                d2[ind] = f.SDBH_Coeff(ind, 3);
                                d4[ind] = f.SDBH_Coeff(ind, 4);
                            }
                            double n0 = f.Status.dU[0];
                            double n1 = f.Status.dU[1];
                            double n2 = f.Status.dU[2];
                            double n3 = f.Status.dU[3];
                            double pru = (((d2[0] * n0 + d2[1] * n1 + d2[2] * n2 + d2[3] * n3) * (2 * L)) + ((d4[0] * n0 + d4[1] * n1 + d4[2] * n2 + d4[3] * n3) * (6 * L * s_i.Abscissa))) / f.Lp;

                            s_i.Status.DeltaDeformations[j] += pru;
                        }
                    }
                    else if (j == 1)
                    {
                        double L = f.GetLambda(DirectionEnum.Y, i);
                        if (L > 0)
                        {
                            int oo = 4;

                            double[] d2 = new double[4];
                            double[] d4 = new double[4];
                            for (int ind = 0; ind < 4; ind++)
                            {
                                d2[ind] = f.SDBH_Coeff(ind + oo, 3);
                                d4[ind] = f.SDBH_Coeff(ind + oo, 4);
                            }
                            double n0 = f.Status.dU[oo];
                            double n1 = f.Status.dU[1 + oo];
                            double n2 = f.Status.dU[2 + oo];
                            double n3 = f.Status.dU[3 + oo];
                            double pru = (((d2[0] * n0 + d2[1] * n1 + d2[2] * n2 + d2[3] * n3) * (2 * L)) + ((d4[0] * n0 + d4[1] * n1 + d4[2] * n2 + d4[3] * n3) * (6 * L * s_i.Abscissa))) / f.Lp;

                            s_i.Status.DeltaDeformations[3] += pru;
                        }
                    }

                    s_i.Status.Deformations[j] += s_i.Status.DeltaDeformations[j];


                }

                s_i.Status.CumulatedStepDeformations[0] += s_i.Status.DeltaDeformations[0];
                s_i.Status.CumulatedStepDeformations[1] += s_i.Status.DeltaDeformations[1];
                s_i.Status.CumulatedStepDeformations[2] += s_i.Status.DeltaDeformations[2];
                s_i.updateDomain(f);
                #endregion
            }

            FrameOperations.UpdateStaticLoad(f);
            // The nodal load equivalent of the element loads, scaled by IncrMult, is subtracted
            // from the element force vector.
            for (int dofy = 0; dofy < 12; dofy++)
            {
                f.Status.F[dofy] -= f.P[dofy] * IncrMult;
            }
        }
        #endregion

        #region Testing Functions
        /// <summary>
        /// Computes the z-plane hinge curvature term for section 0, with BetaStarZ[0] set to
        /// Lambda/L and given dof values q1–q4. Unlike the solver path, it is not divided by Lp.
        /// </summary>
        public static double TestDeltaPhi(Collections Collections, Frame f, double q1, double q2, double q3, double q4, double Lambda)
        {
            f.InitDiscontinuityParameters();
            f.BetaStarZ[0] = Lambda / f.L;
            int i = 0;
            FrameSection s_i = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
            double[] d2 = new double[4];
            double[] d4 = new double[4];
            for (int ind = 0; ind < 4; ind++)
            {
                d2[ind] = f.SDBH_Coeff(ind, 3);
                d4[ind] = f.SDBH_Coeff(ind, 4);
            }
            double pru = ((d2[0] * q1 + d2[1] * q2 + d2[2] * q3 + d2[3] * q4) * (2 * Lambda)) + ((d4[0] * q1 + d4[1] * q2 + d4[2] * q3 + d4[3] * q4) * (6 * Lambda * s_i.Abscissa));
            return pru;
        }
        #endregion



        /// <summary>
        /// Measures how far the section axial forces are from equilibrium along the element. Pn[i]
        /// holds the jump N(i) − N(i−1) between neighbouring sections, with Pn[0] = 0. The return
        /// value is the Euclidean norm of those jumps. Nmedio becomes the mean section axial force.
        /// Example: N = 10, 12, 11 gives Pn = 0, 2, −1, a norm of √5 ≈ 2.236, and Nmedio = 11. Pn
        /// needs NSections + 1 slots because the loop runs up to i == NSections.
        /// </summary>
        internal static double ComputeEquivalentAxialLoad2(ref Frame f, Collections coll)
        {
            double pr;
            FrameSection s_n;
            double pru = 0;
            f.Nmedio = 0;
            for (int i = 0; i <= f.NSections; i++)
            {
                if (i == 0)
                {
                    s_n = coll.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                    pr = s_n.Status.Forces[0];
                    f.Pn[i] = 0;
                    f.Nmedio += pr;
                }
                else if (i < f.NSections)
                {
                    s_n = coll.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                    pr = s_n.Status.Forces[0];
                    f.Pn[i] = pr;
                    f.Nmedio += pr;
                    s_n = coll.FrameSections.Get(f.SectionKeys[i - 1]) as FrameSection;
                    pr = s_n.Status.Forces[0];
                    f.Pn[i] -= pr;
                    pru += f.Pn[i] * f.Pn[i];
                }
                else
                {
                    s_n = coll.FrameSections.Get(f.SectionKeys[f.NSections - 1]) as FrameSection;
                    pr = s_n.Status.Forces[0];
                    f.Pn[i] = 0;
                }
            }
            // This is the average over the sections only; the extra pass at i == NSections adds
            // nothing to Nmedio.
            f.Nmedio /= f.NSections;
            // The norm is zero only when all sections carry the same axial force. The inner loop
            // of updateDomain compares this value against SDB_Tolerance.
            pru = Math.Sqrt(pru);
            return pru;
        }
    }
}
