/*
 * Draws the interface on screen and builds its stiffness contribution to the global solve. Drawing
 * has two modes: whole-face quads, or one coloured patch per spring for spring responses. In both
 * modes the corners are moved by the response, and the interface is then outlined and its
 * reference axes drawn. On the solver side, ComputeAff or ResetAff fills Aff, a list of
 * AfferenceMatrix entries that maps each local interface freedom to weighted global freedoms,
 * re-expressing them through parent partitions when needed. ComputeK fills Status.K, Status.Kslid
 * and Status.KslidOutPlan from the spring tangents. AssembleK and ComputeMaskK then read Aff
 * together with those matrices, so Aff and ComputeK must be ready before either runs.
 * ComputeDistSpring derives two complementary spring positions from the interface's thickness and
 * length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TeltaZo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MatrixManager;
using XNALibrary;
using XNALibrary.UIDeviceControl;
using XNALibrary.Geometry;
using ModelManagement;
using ModelLibrary;
using ModelLibrary.ComputationalElements;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace Objects
{
    public partial class Interface : ComputationalElement
    {
        #region Draw

        /// <summary>
        /// Each local corner p becomes p + ScaleFactorResponse·(C + T × p) before going back to
        /// global coordinates. vPrima uses the AFTER pair from GetDisplacementVectors and is tied
        /// to the first parent, while VDopo uses the other pair and is tied to the second parent,
        /// as the DummyElement checks below show.
        /// </summary>
        public override void DrawDisplacements(GraphicsDevice device, Camera Camera, ResponseTypeEnum response, Color Colore, float Alpha, float Thickness = 0)
        {
            var v = this;
            Vector3 CenterRotation, TransRelative, CenterRotationAFTER, TransRelativeAFTER;
            Vector3[] vPrima = new Vector3[4];
            Vector3[] VDopo = new Vector3[4];
            // With no response selected, all four vectors are zero, so every corner keeps its
            // undeformed position and only the outline styling differs.
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
                GetDisplacementVectors(out CenterRotation, out _, out TransRelative,
                    out CenterRotationAFTER, out _, out TransRelativeAFTER);
            else CenterRotationAFTER = TransRelativeAFTER = CenterRotation = TransRelative = Vector3.Zero;

            bool Trasv = false;
            // Trasv chooses per-spring patches over whole-face quads; any response not listed here
            // leaves it false, so the whole face is drawn.
            switch (response)
            {
                case ResponseTypeEnum.InterfaceTransversal1:
                case ResponseTypeEnum.InterfaceSlid:
                case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                case ResponseTypeEnum.InterfaceTransversal1Phase:
                case ResponseTypeEnum.InterfaceSlidPhase:
                case ResponseTypeEnum.InterfaceSlidOutOfPlanPhase:
                    Trasv = true;
                    break;
                case ResponseTypeEnum.InterfaceTransversal2:
                case ResponseTypeEnum.InterfaceTransversal2Phase:
                    // For the Transversal2 responses the patches are drawn only when the Trasv_2
                    // springs exist; otherwise the whole face is drawn instead.
                    if (v.Trasv_2 != null)
                        Trasv = true;
                    break;
                default:
                    break;
            }


            if (Trasv)
            {
                Color CustomColor = Color.Black;
                int ND = GetNumberOfSprings(response);
                double VMax = 0, VMin = 0;
                // The patch colour range is read from the static bounds kept by Patch, which
                // stress values below may widen while ModelDrawer.UpdateLimits is set.
                VMax = Patch.MapMaxValue;
                VMin = Patch.MapMinValue;

                Vector2[] CoordPrima = new Vector2[4];
                // For each of the ND springs, an intrinsic area is fetched and its four corners
                // are mapped to 2D interface coordinates one at a time.
                for (int k = 0; k < ND; k++)
                {
                    Vector2[] CoordArea = GetAreaTrasvSpringIntrinsicCoordinates(k, response);
                    for (int i = 0; i < 4; i++)
                    {
                        CoordPrima[i] = GetAreaTrasvSpringCoordinate(i, CoordArea);
                        // Patch corners lie in the local plane: the 2D X and Y become local X and
                        // Z, with local Y set to zero before displacement.
                        vPrima[i] = new Vector3(CoordPrima[i].X, 0, CoordPrima[i].Y);
                        VDopo[i] = new Vector3(CoordPrima[i].X, 0, CoordPrima[i].Y);

                        // Example: with C = (0, 0.01, 0), T = 0 and a scale factor of 100, every
                        // corner moves 1 unit along local Y; a nonzero T adds a term that grows
                        // with the corner's distance from the local origin.
                        vPrima[i] = vPrima[i] + ModelDrawer.ScaleFactorResponse * (CenterRotationAFTER + Vector3.Cross(TransRelativeAFTER, vPrima[i]));
                        VDopo[i] = VDopo[i] + ModelDrawer.ScaleFactorResponse * (CenterRotation + Vector3.Cross(TransRelative, VDopo[i]));

                        vPrima[i] = v.ReferenceSystem.GetVector3InGlobalReferenceSystem(vPrima[i]);
                        VDopo[i] = v.ReferenceSystem.GetVector3InGlobalReferenceSystem(VDopo[i]);
                    }

                    switch (response)
                    {
                        case ResponseTypeEnum.InterfaceTransversal1:
                        case ResponseTypeEnum.InterfaceTransversal2:
                        case ResponseTypeEnum.InterfaceSlid:
                        case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                            // Stress colouring runs only when the map has a spread or a refresh is
                            // requested; otherwise the interface colour from
                            // ModelDrawer.InterfaceSettings is used for the patch.
                            if (VMax != VMin || ModelDrawer.UpdateColorMap)
                            {                                
                                double StressVal = VMin;
                                switch (response)
                                {                                    
                                    case ResponseTypeEnum.InterfaceTransversal1:
                                        StressVal = v.Trasv_1[k].GetStress();
                                        break;
                                    case ResponseTypeEnum.InterfaceTransversal2:
                                        StressVal = v.Trasv_2[k].GetStress();
                                        break;
                                    case ResponseTypeEnum.InterfaceSlid:
                                        // Both sliding responses are coloured by stress magnitude,
                                        // so opposite directions get the same colour, while both
                                        // transversal responses keep their sign.
                                        StressVal = Math.Abs(v.Slid[k].GetStress());
                                        break;
                                    case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                                        StressVal = Math.Abs(v.SlidOutPlan[k].GetStress());
                                        break;
                                    default:
                                        break;
                                }
                                // While limits are being updated, each spring's stress widens the
                                // Patch range. For the CustomOldSIRIO colour mode the range is
                                // first seeded with 0 while Patch.FirstUpd holds. Interfaces with
                                // a Frame on either side add no value.
                                if (ModelDrawer.UpdateLimits)
                                {
                                    if (DefaultValues.GetColorModeEnumByResponseTypeEnum(response) == ColorModeEnum.CustomOldSIRIO && (Patch.FirstUpd))
                                        Patch.SetMapValues(0);
                                    if (v.ParentTypeElement1 != ElementTypeEnum.Frame && v.ParentTypeElement2 != ElementTypeEnum.Frame)
                                        Patch.SetMapValues(Convert.ToSingle(StressVal));
                                }
                                // The stress is mapped into the VMin–VMax range using the colour
                                // mode tied to this response type.
                                CustomColor = CustomConverter.GetXNAColorFromValue(StressVal, VMax, VMin, DefaultValues.GetColorModeEnumByResponseTypeEnum(response), 5);
                            
                            }
                            else
                                CustomColor = ModelDrawer.InterfaceSettings.Color;
                            break;
                        case ResponseTypeEnum.InterfaceTransversal1Phase:
                            // For hysteretic transversal springs the colour comes from TPhase
                            // rather than Phase.
                            PhaseEnum valueIn = v.Trasv_1[k].Phase;
                            if (v.Trasv_1[k] is SpringHysteretic)
                                valueIn = ((SpringHysteretic)v.Trasv_1[k]).TPhase;
                            CustomColor = CustomConverter.GetXNAcolorFromSpringPhaseEnum(valueIn, response);
                            break;
                        case ResponseTypeEnum.InterfaceTransversal2Phase:
                            CustomColor = CustomConverter.GetXNAcolorFromSpringPhaseEnum(v.Trasv_2[k].Phase, response);
                            break;
                        case ResponseTypeEnum.InterfaceSlidPhase:
                            CustomColor = CustomConverter.GetXNAcolorFromSpringPhaseEnum(v.Slid[k].Phase, response);
                            break;
                        case ResponseTypeEnum.InterfaceSlidOutOfPlanPhase:
                            CustomColor = CustomConverter.GetXNAcolorFromSpringPhaseEnum(v.SlidOutPlan[k].Phase, response);
                            break;
                        default:
                            CustomColor = ModelDrawer.InterfaceSettings.Color;
                            break;
                    }

                    // Each quad is drawn in both vertex orders, so one of the pair matches either
                    // winding. All four patch draws run for every spring, whatever the parent
                    // types.
                    XNALibrary.Geometry.Patch.Draw(VDopo[0], VDopo[1], VDopo[2], VDopo[3], CustomColor, Alpha);
                    XNALibrary.Geometry.Patch.Draw(VDopo[3], VDopo[2], VDopo[1], VDopo[0], CustomColor, Alpha);
                    XNALibrary.Geometry.Patch.Draw(vPrima[0], vPrima[1], vPrima[2], vPrima[3], CustomColor, Alpha);
                    XNALibrary.Geometry.Patch.Draw(vPrima[3], vPrima[2], vPrima[1], vPrima[0], CustomColor, Alpha);
                }
                CoordPrima = null;

                //Ricreo il vettore delle coordinate di interfaccia
                for (int i = 0; i < 4; i++)
                {
                    // vPrima and VDopo still hold the last patch's corners, so the outline below
                    // would trace only that patch without this pass. VInt3D holds global corners
                    // and is taken to local first so the displacement formula applies in the
                    // interface frame.
                    vPrima[i] = v.ReferenceSystem.GetVector3InLocalReferenceSystem(VInt3D[i]);
                    VDopo[i] = vPrima[i];

                    vPrima[i] = vPrima[i] + ModelDrawer.ScaleFactorResponse * (CenterRotationAFTER + Vector3.Cross(TransRelativeAFTER, vPrima[i]));
                    VDopo[i] = VDopo[i] + ModelDrawer.ScaleFactorResponse * (CenterRotation + Vector3.Cross(TransRelative, VDopo[i]));

                    vPrima[i] = v.ReferenceSystem.GetVector3InGlobalReferenceSystem(vPrima[i]);
                    VDopo[i] = v.ReferenceSystem.GetVector3InGlobalReferenceSystem(VDopo[i]);
                }


            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    // VInt3D holds the four global face corners; they are brought into local
                    // coordinates, displaced, then returned to global coordinates.
                    vPrima[i] = v.ReferenceSystem.GetVector3InLocalReferenceSystem(VInt3D[i]);
                    VDopo[i] = vPrima[i];

                    vPrima[i] = vPrima[i] + ModelDrawer.ScaleFactorResponse * (CenterRotationAFTER + Vector3.Cross(TransRelativeAFTER, vPrima[i]));
                    VDopo[i] = VDopo[i] + ModelDrawer.ScaleFactorResponse * (CenterRotation + Vector3.Cross(TransRelative, VDopo[i]));

                    vPrima[i] = v.ReferenceSystem.GetVector3InGlobalReferenceSystem(vPrima[i]);
                    VDopo[i] = v.ReferenceSystem.GetVector3InGlobalReferenceSystem(VDopo[i]);
                }

                // A side whose parent is a DummyElement is neither filled nor outlined; each face
                // takes the single colour Colore.
                if (v.ParentTypeElement2 != ElementTypeEnum.DummyElement)
                {
                    XNALibrary.Geometry.Patch.Draw(VDopo[0], VDopo[1], VDopo[2], VDopo[3], Colore, Alpha);
                    XNALibrary.Geometry.Patch.Draw(VDopo[3], VDopo[2], VDopo[1], VDopo[0], Colore, Alpha);
                }
                if (v.ParentTypeElement1 != ElementTypeEnum.DummyElement)
                {
                    XNALibrary.Geometry.Patch.Draw(vPrima[0], vPrima[1], vPrima[2], vPrima[3], Colore, Alpha);
                    XNALibrary.Geometry.Patch.Draw(vPrima[3], vPrima[2], vPrima[1], vPrima[0], Colore, Alpha);
                }
            }

            // Selected interfaces get a yellow outline of width Thickness. Otherwise the outline
            // is black with width 0 unless the sliding check below flags it.
            if (v.Selected)
            {
                if (v.ParentTypeElement2 != ElementTypeEnum.DummyElement)
                {
                    XNALibrary.Geometry.Polyline.Draw(ref VDopo, true, Microsoft.Xna.Framework.Color.Yellow, Thickness);
                }
                if (v.ParentTypeElement1 != ElementTypeEnum.DummyElement)
                {
                    XNALibrary.Geometry.Polyline.Draw(ref vPrima, true, Microsoft.Xna.Framework.Color.Yellow, Thickness);
                }
            }
            else
            {
                Microsoft.Xna.Framework.Color Colore2 = Microsoft.Xna.Framework.Color.Black;
                float Thick = 0;
                // Three springs are checked: Slid[0], SlidOutPlan[0] and SlidOutPlan[1]. Any of
                // them that is a SpringCoulomb03, outside the elastic phases and passing the sign
                // test turns the outline red with width ShowSlidResponseThickness. Springs of
                // other types are skipped.
                if (ShowSlidResponse)
                {
                    var s = Slid[0] as SpringCoulomb03;
                    if (s != null)
                    {
                        var Ph = s.Phase;
                        // A phase counts as non-elastic when it is not ElasticA and lies outside
                        // the enum range ElasticD..ElasticP; this depends on the enum's numeric
                        // ordering.
                        if (Ph != PhaseEnum.ElasticA && (Ph < PhaseEnum.ElasticD || Ph > PhaseEnum.ElasticP))
                        {
                            // Example: SlidActiveUyMax 2, Fy_0 10 and K 1000 give uMaxInt 0.02.
                            // The test then passes when GetUpCoulomb() is nonzero with the same
                            // sign as uMaxInt.
                            var uMaxInt = SlidActiveUyMax * (float)(s.Fy_0 / s.K);
                            if ((s.GetUpCoulomb()) / uMaxInt > 0)
                            {
                                Thick = ShowSlidResponseThickness;
                                Colore2 = Microsoft.Xna.Framework.Color.Red;
                            }
                        }
                    }
                    // Same test on the first out-of-plane sliding spring; a match simply sets the
                    // same red colour and thickness again.
                    var s1 = SlidOutPlan[0] as SpringCoulomb03;
                    if (s1 != null)
                    {
                        var Ph = s1.Phase;
                        if (Ph != PhaseEnum.ElasticA && (Ph < PhaseEnum.ElasticD || Ph > PhaseEnum.ElasticP))
                        {
                            var uMaxInt = SlidActiveUyMax * (float)(s1.Fy_0 / s1.K);
                            if ((s1.GetUpCoulomb()) / uMaxInt > 0)
                            {
                                Thick = ShowSlidResponseThickness;
                                Colore2 = Microsoft.Xna.Framework.Color.Red;
                            }
                        }
                    }
                    // Same test on the second out-of-plane sliding spring.
                    var s2 = SlidOutPlan[1] as SpringCoulomb03;
                    if (s2 != null)
                    {
                        var Ph = s2.Phase;
                        if (Ph != PhaseEnum.ElasticA && (Ph < PhaseEnum.ElasticD || Ph > PhaseEnum.ElasticP))
                        {
                            var uMaxInt = SlidActiveUyMax * (float)(s2.Fy_0 / s2.K);
                            if ((s2.GetUpCoulomb()) / uMaxInt > 0)
                            {
                                Thick = ShowSlidResponseThickness;
                                Colore2 = Microsoft.Xna.Framework.Color.Red;
                            }
                        }
                    }
                }

                if (v.ParentTypeElement2 != ElementTypeEnum.DummyElement)
                {
                    XNALibrary.Geometry.Polyline.Draw(ref VDopo,true, Colore2, Thick);
                }
                if (v.ParentTypeElement1 != ElementTypeEnum.DummyElement)
                {
                    XNALibrary.Geometry.Polyline.Draw(ref vPrima,true, Colore2, Thick);
                }
            }
            VDopo = null;
            vPrima = null;
        }

        /// <summary>
        /// The axis size is 0.2 times the smaller of Length and the largest Thickness entry.
        /// Example: Length 2 and a largest thickness of 0.5 give Size 0.1, and D =
        /// ReferenceSystemE2·0.02.
        /// </summary>
        public override void DrawReferenceSystem()
        {
            var v =this;
            float Size = 0;

            Size = Convert.ToSingle(Math.Min(v.Length, v.Thickness.Max())) * 0.2f;

            Vector3 D = v.ReferenceSystemE2 * Size * 0.2f;    

            ModelDrawer.DrawReferenceSystem(v.ReferenceSystem, D, Size);
        }

        #endregion

        #region Solver

        #region Affluence
        /// <summary>
        /// Rebuilds Aff from scratch with DimAffTot empty entries, discarding earlier contents. It
        /// then lets parent 0 and parent 1 fill their slots through ComputeInterfaceAfference and
        /// returns the sum of their results. Unlike the private overload, it does no partition
        /// expansion.
        /// </summary>
        public override int ComputeAff(int gdl)
        {
            ModelLibrary.Model model = ModelLibrary.Model.GetIstance();
            var int1 = this;
            Element Parent1 = model.Collections.TryGetElement(int1.ParentElementKey[0], int1.ParentTypeElement[0]),
                Parent2 = model.Collections.TryGetElement(int1.ParentElementKey[1], int1.ParentTypeElement[1]);
            // Start and End are the nodes keyed by NodeKeys[0] and NodeKeys[1], and both parents
            // receive the same pair.
            Node Start = model.Collections.Nodes[int1.NodeKeys[0]], End = model.Collections.Nodes[int1.NodeKeys[1]];
            int result = 0, k, i;
            Aff = new List<AfferenceMatrix>(Enumerable.Repeat<AfferenceMatrix>(null, DimAffTot));
            for (i = 0; i < int1.DimAffTot; i++)
                Aff[i] = new AfferenceMatrix();
            for (k = 0; k < 2; k++)
            {
                Element parent = null;
                if (k == 0) parent = Parent1;
                else parent = Parent2;
                result += parent.ComputeInterfaceAfference(model, this, Start, End, gdl, k);
            }
            return result;
        }
        /// <summary>
        /// Monta nell'array Aff le AfferenceMatrix con le gdl del modello a cui il nodo è collegato  
        /// </summary>
        /// <param name="index">0 per il primo elemento collegato all'interfaccia 1 per il secondo</param>
        /// <param name="gdl">Numero delle gdl</param>
        /// <returns></returns>
        private int ComputeAff(int index, int gdl)
        {
            ModelLibrary.Model model = ModelLibrary.Model.GetIstance();
            var int1 = this;
            ComputationalElement parent = model.Collections.TryGetElement(int1.ParentElementKey[index], int1.ParentTypeElement[index]) as ComputationalElement;
            Node start = model.Collections.Nodes[int1.NodeKeys[0]], end = model.Collections.Nodes[int1.NodeKeys[1]];
            int result = 0;
            // Aff is created only when absent, so calls for index 0 and index 1 fill the same list
            // instead of wiping each other's slots.
            if (Aff == null)
            {
                Aff = new List<AfferenceMatrix>(Enumerable.Repeat<AfferenceMatrix>(null, DimAffTot));
                for (int i = 0; i < DimAffTot; i++)
                    Aff[i] = new AfferenceMatrix();
            }
            result += parent.ComputeInterfaceAfference(model, this, start, end, gdl, index);

            // With no interface partition, or one equal to the parent's, the parent's freedoms are
            // already numbered as the interface needs and nothing is expanded.
            if (partition == null || partition == parent.partition)
                //la partizione del parent di indice index è la stessa dell'interfaccia
                return result;
            else
            {
                // Walks up the partition tree from the parent's partition to this interface's own
                // one, re-expressing every freedom in terms of the next level's boundary freedoms
                // at each step; the loop relies on the interface partition being an ancestor of
                // the parent's.
                // Only the Aff slots this parent's ComputeInterfaceAfference fills are expanded.
                int[] slots = index == 0 ? new int[] { 0, 1, 4, 6, 8, 9 } : new int[] { 2, 3, 5, 7, 10, 11 };
                for (Partition adesso = parent.partition; adesso != partition; adesso = adesso.parent)
                {
                    foreach (var item in slots.Select(s => Aff[s]))
                    {
                        // Gdl and Alfa are copied before Clear because the entry is rebuilt in
                        // place. Each stored freedom g with weight a is replaced by the freedoms
                        // of adesso.Aff[g − BoundaryGdlParent], each weight multiplied by a.
                        int count = item.Gdl.Count;
                        var ListGdlIndex = item.Gdl.ToList();
                        var ListVal = item.Alfa.ToList();
                        item.Clear();
                        for (int i = 0; i < count; i++)
                        {
                            // Example: Gdl {12}, Alfa {0.5} and BoundaryGdlParent 10 give idx 2.
                            // If adesso.Aff[2] holds Gdl {3, 4} and Alfa {1, −2}, the entry
                            // becomes Gdl {3, 4} with Alfa {0.5, −1}.
                            int idx = ListGdlIndex[i] - adesso.BoundaryGdlParent;
                            item.Gdl.AddRange(adesso.Aff[idx].Gdl);
                            for (int j = 0; j < adesso.Aff[idx].Alfa.Count; j++)
                                item.Alfa.Add(adesso.Aff[idx].Alfa[j] * ListVal[i]);
                        }
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Resetta le relazioni di affluenza dagli elementi collegati all'interfaccia
        /// </summary>
        public override void ResetAff()
        {
            // Both sides are rewritten, the first parent's slots before the second's; each side is
            // expanded only if its parent's partition differs from the interface's.
            this.ResetAff(0);
            this.ResetAff(1);
        }
        /// <summary>
        /// Resetta le relazioni di affluenza dagli elementi collegati all'interfaccia con il processo di condensazione
        /// </summary>
        /// <param name="index">0 per il primo elemento collegato all'interfaccia 1 per il secondo</param>
        private void ResetAff(int index)
        {
            ModelLibrary.Model model = ModelLibrary.Model.GetIstance();
            var int1 = this;
            ComputationalElement parent = model.Collections.TryGetElement(int1.ParentElementKey[index], int1.ParentTypeElement[index]) as ComputationalElement;
            // Nothing changes when the interface has no partition or shares the parent's one.
            // Otherwise the do-while expands at least one level and stops when adesso reaches the
            // interface's partition.
            if (partition != null && partition != parent.partition)
            {
                Partition adesso = parent.partition;
                AfferenceMatrix[] listaInd;
                // The Aff slots tied to the first parent are 0, 1, 4, 6, 8 and 9 and those tied to
                // the second are 2, 3, 5, 7, 10 and 11, so each parent rewrites only its own
                // freedoms.
                if (index == 0)
                    listaInd = new AfferenceMatrix[] { Aff[0], Aff[1], Aff[4], Aff[6], Aff[8], Aff[9] };
                else
                    listaInd = new AfferenceMatrix[] { Aff[2], Aff[3], Aff[5], Aff[7], Aff[10], Aff[11] };
                do
                {
                    foreach (var item in listaInd)
                    {
                        // Same in-place expansion as in the private ComputeAff, except that the
                        // offset subtracted from each stored freedom is GetBoundaryParentIndex.
                        int count = item.Gdl.Count;
                        var ListGdlIndex = item.Gdl.ToList();
                        var ListVal = item.Alfa.ToList();
                        item.Clear();
                        for (int i = 0; i < count; i++)
                        {
                            //l'index nella Partition::Aff è gdl del pannello boundary - l'inizio del boundary del parent
                            int idx = ListGdlIndex[i] - adesso.GetBoundaryParentIndex;
                            item.Gdl.AddRange(adesso.Aff[idx].Gdl);
                            for (int j = 0; j < adesso.Aff[idx].Alfa.Count; j++)
                                item.Alfa.Add(adesso.Aff[idx].Alfa[j] * ListVal[i]);
                        }
                    }
                    // Moves one level up the partition tree; the next pass expands the freshly
                    // written freedoms again.
                    adesso = adesso.parent;
                }
                while (adesso != partition);
            }
        }
        #endregion Affluence

        /// <summary>
        /// Calcola il valore del derivata del parametro alfa rispetto allo spostamento del parent
        /// </summary>
        /// <param name="Collections">Collezione da cui prelevare i riferimenti ai parent</param>
        /// <param name="edge">Il valore di questo parametro può assumere i valori 0 o 1 per la parentela con il primo o secondo parent</param>
        /// <returns></returns>
        private double ComputeDAlfa(ModelLibrary.Collections Collections, int edge)
        {
            var i1 = this;
            double result = 0;
            Element parent = Collections.TryGetElement(i1.ParentElementKey[edge], i1.ParentTypeElement[edge]);
            if (parent is Quad)
            {
                Quad quad = parent.GetAs<Quad>();
                // count ends as the position of the first list in quad.Interfaces that contains
                // this interface's Key, or as the number of lists when none does.
                int count = 0;
                foreach (List<int> item in quad.Interfaces)
                {
                    if (item.Contains(i1.Key)) break;
                    count++;
                }
                // Only positions 1 and 3 give a nonzero result; other positions and non-Quad
                // parents return 0. At position 1, Length4 2, Length2 1, Sin4 0.5 and Sin3 1 give
                // −1. When Sin3 is 0 the result is 1; when only Length2 is 0 it stays 0.
                switch (count)
                {
                    case 1:
                        if (quad.Sin3 * quad.Length2 != 0)
                        {
                            result = -quad.Length4 / quad.Length2 * quad.Sin4 / quad.Sin3;
                        }
                        else if (quad.Sin3 == 0) result = 1;
                        break;
                    case 3:
                        result = 1;
                        break;
                    default:
                        break;
                }
            }
            return result;
        }
        /// <summary>
        /// Calcola la matrice di rigidezza di interfaccia (rigidezza delle tre molle: trasversali, slittamento inplane e slittamento out of plane).
        /// </summary>
        public override void ComputeK(double alfa)
        {
            // Fills the three stiffness blocks in turn from each spring's tangent at alfa;
            // AssembleK reads them afterwards, so this must run first.
            var Int = this;
            ComputeKfless(ref Int, alfa);
            ComputeKslid(ref Int, alfa);
            ComputeKslidOutPlan(ref Int, alfa);
        }

        public override void AssembleK(MatrixManager.LinearSystem LS)
        {
            // Aff holds three consecutive blocks: DimAff[0] transversal freedoms, then DimAff[1]
            // in-plane sliding, then DimAff[2] out-of-plane sliding. Each block is assembled only
            // against itself, so no cross-block terms are added.
            var Int = this;
            MatrixBase k = Int.Status.K;
            AssembleKIntFless(LS, ref Int, ref k);
            k = Int.Status.Kslid;
            AssembleKIntSlid(LS, ref Int, ref k);
            AssembleKIntSlidOutPlan(LS, ref Int);
        }
        /// <summary>
        /// Assembla la matrice di rigidezza generale delle molle trasversali di interfaccia nella matrice di rigidezza tangente assemblata.
        /// </summary>
        /// <param name="LS">Sistema lineare.</param>
        /// <param name="Int">Interfaccia da assemblare.</param>
        /// <param name="k">Matrice di rigidezza dell'interfaccia.</param>
        protected virtual void AssembleKIntFless(MatrixManager.LinearSystem LS, ref Interface Int, ref MatrixBase k)
        {
            int i = 0, j = 0;
            int index1, index2;
            double val;
            // Only the upper triangle j ≥ i of k is read, matching the compute methods, which set
            // only those entries. Example: Aff[0] with Gdl {5}, Alfa {1}, Aff[1] with Gdl {7, 8},
            // Alfa {0.5, 0.5} and k(0,1) = 10 add 5 at (4, 6) and at (4, 7), since Read_Gdl is
            // 1-based.
            for (i = 0; i < Int.DimAff[0]; i++)
            {
                for (j = i; j < Int.DimAff[0]; j++)
                {
                    if (Int.Aff[i].N > 0 && Int.Aff[j].N > 0)
                    {
                        int a, b;

                        for (a = 0; a < Int.Aff[i].N; a++)
                        {
                            for (b = 0; b < Int.Aff[j].N; b++)
                            {
                                index1 = Int.Aff[i].Read_Gdl(a) - 1;
                                index2 = Int.Aff[j].Read_Gdl(b) - 1;

                                val = k.Read(i, j) * Int.Aff[i].Read_Alfa(a) * Int.Aff[j].Read_Alfa(b);
                                // The last SumK argument is true only for local diagonal pairs;
                                // cross terms are sent once with false.
                                if (i == j)
                                    LS.SumK(index1, index2, val, true);
                                else
                                    LS.SumK(index1, index2, val, false);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Assembla la matrice di rigidezza ad attrito della molla di slittamento di interfaccia nella matrice di rigidezza tangente assemblata.
        /// </summary>
        /// <param name="LS">Sistema lineare.</param>
        /// <param name="Int">Interfaccia da assemblare.</param>
        /// <param name="k">Matrice di rigidezza dell'interfaccia.</param>
        protected virtual void AssembleKIntSlid(MatrixManager.LinearSystem LS, ref Interface Int, ref MatrixBase k)
        {
            int i = 0, j = 0;
            int index1, index2;
            double val;
            for (i = 0; i < Int.DimAff[1]; i++)
            {
                // ik and jk shift into the second Aff block, while Kslid itself is read with the
                // unshifted i and j.
                int ik = i + Int.DimAff[0];
                for (j = i; j < Int.DimAff[1]; j++)
                {
                    int jk = j + Int.DimAff[0];
                    if (Int.Aff[ik].N > 0 && Int.Aff[jk].N > 0)
                    {
                        int a, b;

                        for (a = 0; a < Int.Aff[ik].N; a++)
                        {
                            for (b = 0; b < Int.Aff[jk].N; b++)
                            {
                                index1 = Int.Aff[ik].Read_Gdl(a) - 1;
                                index2 = Int.Aff[jk].Read_Gdl(b) - 1;

                                val = k.Read(i, j) * Int.Aff[ik].Read_Alfa(a) * Int.Aff[jk].Read_Alfa(b);
                                // Each addition holds a lock on LS, so concurrent assembly calls
                                // serialise on the shared system.
                                lock (LS)
                                {
                                    if (ik == jk)
                                        LS.SumK(index1, index2, val, true);
                                    else
                                        LS.SumK(index1, index2, val, false);
                                }
                            }
                        }
                    }
                }
            }
        }
        protected virtual void AssembleKIntSlidOutPlan(MatrixManager.LinearSystem LS, ref Interface Int)
        {
            int i = 0, j = 0;
            int index1, index2;
            double val;
            for (i = 0; i < Int.DimAff[2]; i++)
            {
                // The out-of-plane block starts at DimAff[0] + DimAff[1]. Its matrix is read
                // directly from Status.KslidOutPlan rather than passed in.
                int ik = i + Int.DimAff[0] + Int.DimAff[1];
                for (j = i; j < Int.DimAff[2]; j++)
                {
                    int jk = j + Int.DimAff[0] + Int.DimAff[1];
                    if (Int.Aff[ik].N > 0 && Int.Aff[jk].N > 0)
                    {
                        int a, b;

                        for (a = 0; a < Int.Aff[ik].N; a++)
                        {
                            for (b = 0; b < Int.Aff[jk].N; b++)
                            {
                                index1 = Int.Aff[ik].Read_Gdl(a) - 1;
                                index2 = Int.Aff[jk].Read_Gdl(b) - 1;

                                val = Int.Status.KslidOutPlan.Read(i, j) * Int.Aff[ik].Read_Alfa(a) * Int.Aff[jk].Read_Alfa(b);
                                lock (LS)
                                {
                                    if (ik == jk)
                                        LS.SumK(index1, index2, val, true);
                                    else
                                        LS.SumK(index1, index2, val, false);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Calcola la maschera della matrice di rigidezza trasversale e di slittamento relativa all'interfaccia.
        /// </summary>
        /// <param name="MaskK">Maschera della matrice di rigidezza.</param>
        public virtual void ComputeMaskK(MatrixManager.MaskMatrix MaskK)
        {
            // Marks the global pairs in the same upper-triangle, within-block pattern that
            // AssembleK uses. The block sizes come from the three Get…Gdl methods, and the third
            // block runs to DimAffTot.
            var Int = this;
            int dimI = Int.DimAffTot;
            int dimI1 = GetFlexionalGdl();
            int dimI2 = GetSlidingInplaneGdl();
            int dimI3 = GetSlidingOutOfplaneGdl();
            int i = 0, j = 0, a = 0, b = 0, index1, index2;
            for (i = 0; i < dimI1; i++)
            {
                for (j = i; j < dimI1; j++)
                {
                    if (Int.Aff[i].N > 0 && Int.Aff[j].N > 0)
                    {
                        for (a = 0; a < Int.Aff[i].N; a++)
                        {
                            for (b = 0; b < Int.Aff[j].N; b++)
                            {
                                index1 = Int.Aff[i].Read_Gdl(a) - 1;
                                index2 = Int.Aff[j].Read_Gdl(b) - 1;
                                MaskK.Set(index1, index2);
                            }
                        }
                    }
                }
            }

            for (i = dimI1; i < dimI1 + dimI2; i++)
            {
                for (j = i; j < dimI1 + dimI2; j++)
                {
                    if (Int.Aff[i].N > 0 && Int.Aff[j].N > 0)
                    {
                        for (a = 0; a < Int.Aff[i].N; a++)
                        {
                            for (b = 0; b < Int.Aff[j].N; b++)
                            {
                                index1 = Int.Aff[i].Read_Gdl(a) - 1;
                                index2 = Int.Aff[j].Read_Gdl(b) - 1;
                                MaskK.Set(index1, index2);
                            }
                        }
                    }
                }
            }

            for (i = dimI1 + dimI2; i < dimI; i++)
            {
                for (j = i; j < dimI; j++)
                {
                    // This block has no N > 0 guard; an entry with N = 0 just makes the inner
                    // loops run zero times.
                    for (a = 0; a < Int.Aff[i].N; a++)
                    {
                        for (b = 0; b < Int.Aff[j].N; b++)
                        {
                            index1 = Int.Aff[i].Read_Gdl(a) - 1;
                            index2 = Int.Aff[j].Read_Gdl(b) - 1;
                            MaskK.Set(index1, index2);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Calcola la matrice di rigidezza delle molle trasversali.
        /// </summary>
        protected virtual void ComputeKfless(ref Interface I, double alfa)
        {
            // A single group uses the closed form with alfa; any other Ngroup value goes to
            // ComputeKflessInteract, which takes no alfa.
            if (I.Ngroup == 1) ComputeKflessNoInteract(ref I, alfa);
            else ComputeKflessInteract(ref I);
        }
        /// <summary>
        /// Calcola la matrice di rigidezza delle molle trasversali con molle tipo empliciter interagenti col parent.
        /// </summary>
        /// <param name="I">Interfaccia</param>
        protected virtual void ComputeKflessInteract(ref Interface I)
        {
        }
        /// <summary>
        /// Calcola la matrice di rigidezza delle molle trasversali.
        /// </summary>
        protected virtual void ComputeKflessNoInteract(ref Interface I, double alfa)
        {
            int i, j;
            double k;
            double E1X2 = 0, E2X2 = 0, X1 = 0, Y1 = 0, L2 = 0;
            double sommaK = 0, sommaK12 = 0, sommaK22 = 0;
            // First pass over Nrow × Ncol springs, indexed by idx(i, j): GeometrySpring supplies
            // X1, Y1 and L2 for each spring, and k·X1², k·X1·Y1 and k·Y1² are summed. Example: one
            // spring with k 100, X1 0.5, Y1 0.5 and Length 1 gives E1X2 = E2X2 = sommaK22 = 25.
            for (i = 0; i < I.Nrow; i++)
            {
                for (j = 0; j < I.Ncol; j++)
                {
                    I.GeometrySpring(i, j, ref X1, ref Y1, ref L2);
                    k = I.Trasv_1[I.idx(i, j)].GetK(alfa);
                    E1X2 += k * X1 * X1;
                    E2X2 += k * X1 * Y1;
                    sommaK22 += k * Y1 * Y1;
                }
            }
            // L2 is reused: here it holds Length² for the division, but GeometrySpring overwrites
            // it for each spring in the later loops.
            L2 = I.Length * I.Length;
            E1X2 /= L2;
            E2X2 /= L2;
            sommaK22 /= L2;
            double sommaK11 = 0;

            //Caso interfaccia vincolata
            if (I.InterfacciaVincolata())
            {
                sommaK = 0;
                sommaK11 = 0;
                for (j = 0; j < I.Ncol; j++)
                {
                    for (i = 0; i < I.Nrow; i++)
                    {
                        I.GeometrySpring(i, j, ref X1, ref Y1, ref L2);
                        k = I.Trasv_1[I.idx(i, j)].GetK(alfa);
                        sommaK += k;
                        sommaK12 += k * L2;
                        sommaK11 += k * L2 * L2;
                    }
                }
                I.Status.K.Set(0, 0, sommaK);
                I.Status.K.Set(0, 1, -sommaK12);
                I.Status.K.Set(1, 1, sommaK11);
                I.Status.K.Set(0, 2, -E1X2 - E2X2);
                I.Status.K.Set(0, 3, -E2X2 - sommaK22);
                I.Status.K.Set(1, 2, E2X2 * I.Length / 2 - E1X2 * I.Length / 2);
                I.Status.K.Set(1, 3, sommaK22 * I.Length / 2 - E2X2 * I.Length / 2);
                I.Status.K.Set(2, 2, E1X2);
                I.Status.K.Set(2, 3, E2X2);
                I.Status.K.Set(3, 3, sommaK22);
            }
            else
            {
                // Unconstrained case: rows 0–3 are ± combinations of the three sums; in the
                // single-spring example every entry set here is ±25.
                I.Status.K.Set(0, 0, sommaK22);
                I.Status.K.Set(0, 1, E2X2);
                I.Status.K.Set(0, 2, -E2X2);
                I.Status.K.Set(0, 3, -sommaK22);
                I.Status.K.Set(1, 1, E1X2);
                I.Status.K.Set(1, 2, -E1X2);
                I.Status.K.Set(1, 3, -E2X2);
                I.Status.K.Set(2, 2, E1X2);
                I.Status.K.Set(2, 3, E2X2);
                I.Status.K.Set(3, 3, sommaK22);
            }
            #region PiattinaMoltiplicativa
            // When out-of-plane freedoms exist, rows and columns 4 and 5 are added using each
            // spring's eccentricity e = EccSpring(i, j). With k2 = Σk·e², two springs with k 100
            // and e 0.1 give k2 = 2, so (4,4) = (5,5) = 2 and (4,5) = −2.
            if (I.DimAff[2] > 0)
            {
                double k2 = 0;
                double F2_2 = 0;
                for (j = 0; j < I.Ncol; j++)
                {
                    for (i = 0; i < I.Nrow; i++)
                    {
                        k = I.Trasv_1[I.idx(i, j)].GetK(alfa);
                        k2 += k * I.EccSpring(i, j) * I.EccSpring(i, j);
                    }
                }
                I.Status.K.Set(4, 4, k2);
                I.Status.K.Set(5, 5, k2);
                I.Status.K.Set(4, 5, -k2);
                k2 = 0;
                F2_2 = 0;
                for (j = 0; j < I.Ncol; j++)
                {
                    for (i = 0; i < I.Nrow; i++)
                    {
                        k = I.Trasv_1[I.idx(i, j)].GetK(alfa);
                        I.GeometrySpring(i, j, ref X1, ref Y1, ref L2);
                        k2 += k * Y1 * I.EccSpring(i, j);
                        F2_2 += k * X1 * I.EccSpring(i, j);
                    }
                }
                // The second-pass sums, divided by Length, couple freedoms 0–3 to 4 and 5. In both
                // the constrained and the unconstrained case, column 5 is exactly minus column 4.
                k2 /= I.Length;
                F2_2 /= I.Length;
                if (I.InterfacciaVincolata())
                {
                    I.Status.K.Set(0, 4, -k2 - F2_2);
                    I.Status.K.Set(1, 4, (-F2_2 + k2) * I.Length / 2);
                    I.Status.K.Set(2, 4, F2_2);
                    I.Status.K.Set(3, 4, k2);
                    I.Status.K.Set(0, 5, (k2 + F2_2));
                    I.Status.K.Set(1, 5, ((F2_2 - k2) * I.Length / 2));
                    I.Status.K.Set(2, 5, (-F2_2));
                    I.Status.K.Set(3, 5, (-k2));
                }
                else
                {
                    I.Status.K.Set(0, 4, -k2);
                    I.Status.K.Set(1, 4, -F2_2);
                    I.Status.K.Set(2, 4, F2_2);
                    I.Status.K.Set(3, 4, k2);
                    I.Status.K.Set(0, 5, k2);
                    I.Status.K.Set(1, 5, F2_2);
                    I.Status.K.Set(2, 5, -F2_2);
                    I.Status.K.Set(3, 5, -k2);
                }
            }
            #endregion
        }
        /// <summary>
        /// Calcola la matrice di rigidezza delle molla trasversale di slittamento in piano.
        /// </summary>
        protected virtual void ComputeKslid(ref Interface I, double alfa)
        {
            double k;
            // Only Slid[0] is used, giving the upper triangle of [k, −k; −k, k]; for example, k
            // 500 sets 500, −500 and 500.
            k = I.Slid[0].GetK(alfa);
            I.Status.Kslid.Set(0, 0, k);
            I.Status.Kslid.Set(0, 1, -k);
            I.Status.Kslid.Set(1, 1, k);
        }
        /// <summary>
        /// Calcola la matrice di rigidezza delle molla trasversale di slittamento fuori piano.
        /// </summary>
        protected virtual void ComputeKslidOutPlan(ref Interface I, double alfa)
        {
            // The TwoSprings torsional model selects the transverse-spring form; any other model
            // selects the rotational-spring form.
            if (ModelOperations.CheckTorsionalModel() == TypeModelTorsionEnum.TwoSprings)
                ComputeKslidOutPlanTrasversalSpring(ref I, alfa);
            else ComputeKslidOutPlanRotationalSpring(ref I, alfa);
        }
        /// <summary>
        /// computa la matrice di rigidezza per l' interfaccia nel caso di molla di torsione
        /// </summary>
        /// <param name="I"></param>
        /// <param name="alfa"></param>
        protected virtual void ComputeKslidOutPlanRotationalSpring(ref Interface I, double alfa)
        {
            // Example: SlidOutPlan tangents 400 and 50 with Length 0.5 give k1 100 and k2 200. Row
            // 0 is then 300, −100, −300, 100, and the rest of the upper triangle follows the same
            // ± pattern.
            double k1 = I.SlidOutPlan[0].GetK(alfa) * 0.25;
            double k2 = I.SlidOutPlan[1].GetK(alfa) / (I.Length * I.Length);
            
            #region NuovaF
            I.Status.KslidOutPlan.Set(0, 0, k1 + k2);
            I.Status.KslidOutPlan.Set(0, 1, k1 - k2);
            I.Status.KslidOutPlan.Set(0, 2, -k1 - k2);
            I.Status.KslidOutPlan.Set(0, 3, -k1 + k2);

            I.Status.KslidOutPlan.Set(1, 1, k1 + k2);
            I.Status.KslidOutPlan.Set(1, 2, -k1 + k2);
            I.Status.KslidOutPlan.Set(1, 3, -k1 - k2);

            I.Status.KslidOutPlan.Set(2, 2, k1 + k2);
            I.Status.KslidOutPlan.Set(2, 3, k1 - k2);

            I.Status.KslidOutPlan.Set(3, 3, k1 + k2);
            #endregion
        }
        #endregion
        /// <summary>
        /// Computa la distanza delle molle di interfaccia
        /// </summary>
        /// <param name="I">Interfaccia in questione</param>
        /// <param name="di">Distanza di una molla</param>
        /// <param name="dj">Distanza dell'altra molla</param>
        protected virtual void ComputeDistSpring(Interface I, ref double di, ref double dj)
        {
            // Exactly one Frame parent gives di = dj = 0.5. When both or neither parent is a
            // Frame, the formula below uses I.Thickness[0] and I.Length.
            if (
                (ParentTypeElement1 == ElementTypeEnum.Frame && ParentTypeElement2 != ElementTypeEnum.Frame) ||
                (ParentTypeElement2 == ElementTypeEnum.Frame && ParentTypeElement1 != ElementTypeEnum.Frame)
               )
            {
                di = 0.5;
            }
            else
            {
                double shortSide = UtilityLibrary.Matematics.Operations.Min(I.Thickness[0], I.Length),
                        longSide = UtilityLibrary.Matematics.Operations.Max(I.Thickness[0], I.Length);
                // With longSide ≥ shortSide the ratio longSide/shortSide is at least 1, so the bracket is at least
                // 0.37 and stays positive. Example: thickness 0.3, length 1.2 gives shortSide 0.3, longSide
                // 1.2, ratio 4, ksi = 3·1.2/(0.3·3.37) ≈ 3.56, then about 1.89 after the root.
                float ksi = (float)(3 * longSide / (shortSide * (longSide / shortSide - 0.63)));
                ksi = UtilityLibrary.Matematics.Operations.sqrt(ksi);
                // Continuing the example, ksi ≈ 1.89 gives cc ≈ 0.317, so di ≈ 0.5 − 0.5·0.317/1.2
                // ≈ 0.368.
                double cc = 2 * shortSide / ksi;
                di = 0.5 - 0.5 * cc / I.Length;
            }
            // dj is taken as 1 − di so the two values always sum to 1; in the example dj ≈ 0.632.
            dj = 1 - di;
        }
    }
}
