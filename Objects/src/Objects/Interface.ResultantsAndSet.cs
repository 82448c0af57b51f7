/*
 * Builds and queries an interface element that joins two parent elements through grids of springs.
 * Either Set overload fixes the geometry: it clones the constitutive laws of each material,
 * derives the face normal, puts a rigid-connection parent in slot 0, and sets thickness, local
 * axes and grid size. It then calls SetSpring, sizes the afference list, creates the state and
 * registers the interface on both parents. Later, UpdateUElem adds solver increments into the
 * relative displacements, and the Compute methods and CalcolaRisultanti sum spring forces, areas
 * and stiffnesses from that state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MatrixManager;
using UtilityLibrary;
using System.Xml.Linq;
using System.Collections;
using EventLoggerAndDebug;
using Objects.ConstitutiveLaw;
using UtilityLibrary.Tipi;
using SectionBuilderCore.Objects;
using UtilityLibrary.Matematics;


namespace Objects
{
    public partial class Interface : ComputationalElement
    {
        #region Conductivity Matrix
        /// <summary>
        /// Fills I.Status.KslidOutPlan from the out-of-plane sliding springs, evaluated at alfa.
        /// The layout depends on DimAff[2]: with 6 each face gets its own transverse link, and with
        /// 4 a single link uses distance weighting. Any other value leaves the matrix untouched.
        /// Both branches write only entries on or above the diagonal.
        /// </summary>
        protected virtual void ComputeKslidOutPlanTrasversalSpring(ref Interface I, double alfa)
        {
            if (I.DimAff[2] == 6) // trasversal link both points!!
            {
                // Diagonal terms 0 and 2 are divided by the interface length, but their coupling
                // terms below are not; for k = 1000 and Length = 2 the diagonal gets 500 while the
                // coupling entry gets -1000.
                I.Status.KslidOutPlan.Set(0, 0, I.SlidOutPlan[0].GetK(alfa) / I.Length); // cerco di dare l'informazione impedenza totale del materiale confinato tra le due facce
                I.Status.KslidOutPlan.Set(1, 1, I.SlidOutPlan[1].GetK(alfa));
                I.Status.KslidOutPlan.Set(2, 2, I.SlidOutPlan[2].GetK(alfa) / I.Length);
                I.Status.KslidOutPlan.Set(3, 3, I.SlidOutPlan[3].GetK(alfa));

                // Springs 0 and 1 both connect to dof 4, so entry (4,4) collects their sum;
                // springs 2 and 3 do the same with dof 5.
                I.Status.KslidOutPlan.Set(0, 4, -I.SlidOutPlan[0].GetK(alfa));
                I.Status.KslidOutPlan.Set(1, 4, -I.SlidOutPlan[1].GetK(alfa));
                I.Status.KslidOutPlan.Set(4, 4, I.SlidOutPlan[0].GetK(alfa) + I.SlidOutPlan[1].GetK(alfa));

                I.Status.KslidOutPlan.Set(2, 5, -I.SlidOutPlan[2].GetK(alfa));
                I.Status.KslidOutPlan.Set(3, 5, -I.SlidOutPlan[3].GetK(alfa));
                I.Status.KslidOutPlan.Set(5, 5, I.SlidOutPlan[2].GetK(alfa) + I.SlidOutPlan[3].GetK(alfa));
            }
            else if (I.DimAff[2] == 4) // trasversal link only one!!
            {
                // ComputeDistSpring sets d0 and d1 (left and right) as the distances that weight
                // each spring's stiffness in the 4x4 block.
                double d0 = 0, d1 = 0; // [0]=sx, [1]=dx
                double k0, k1;
                ComputeDistSpring(I, ref d0, ref d1);
                k0 = I.SlidOutPlan[0].GetK(alfa);
                k1 = I.SlidOutPlan[1].GetK(alfa);
                // Worked case k0 = k1 = 1, d0 = 1, d1 = 2: (0,0) = 1*4 + 1*1 = 5, (0,1) = 2*1*2 =
                // 4 and (1,1) = 1 + 4 = 5. The (0,2), (0,3), (1,2) and (1,3) block repeats these
                // values with a minus sign.
                I.Status.KslidOutPlan.Set(0, 0, (k0 * d1 * d1 + k1 * d0 * d0));
                I.Status.KslidOutPlan.Set(0, 1, (k0 + k1) * d0 * d1);
                I.Status.KslidOutPlan.Set(0, 2, -k0 * d1 * d1 - k1 * d0 * d0);
                I.Status.KslidOutPlan.Set(0, 3, -(k0 + k1) * d0 * d1);
                I.Status.KslidOutPlan.Set(1, 1, (k0 * d0 * d0 + k1 * d1 * d1));
                I.Status.KslidOutPlan.Set(1, 2, -(k0 + k1) * d0 * d1);
                I.Status.KslidOutPlan.Set(1, 3, -k0 * d0 * d0 - k1 * d1 * d1);
                I.Status.KslidOutPlan.Set(2, 2, k0 * d1 * d1 + k1 * d0 * d0);
                I.Status.KslidOutPlan.Set(2, 3, (k0 + k1) * d0 * d1);
                I.Status.KslidOutPlan.Set(3, 3, k0 * d0 * d0 + k1 * d1 * d1);
            }
        }
        #endregion


        #region NonLinear
        /// <summary>
        /// Returns the increment of the normal force carried by the interface. Without NR it
        /// predicts the increment from the current stiffness matrix and the flexibility
        /// displacement increments DF. With NR it sums the force increments already stored in the
        /// Ncol*Nrow transversal springs of Trasv_1.
        /// </summary>
        public virtual double ComputeDN(LinearSystem A, bool NR = false)
        {
            Interface I = this;
            double[] DF = new double[3];
            double DN = 0;

            if (NR == false)
            {
                // calcolo della flessibilità fujikake..ovviamente non è triviale (bisogna mettere ad hoc una variabile per il calcolo della flessiblità
                // per l'iterazione corrente!!!)

                I.ComputeFlexdef(ref I, ref A, ref DF);
                // Rows 2 and 3 of K are added together and applied to columns 2, 3 and 5, which
                // hold the three components of DF in order; the leading minus matches the sign
                // used in ComputeN.
                DN = -(I.Status.K.Read(2, 2) + I.Status.K.Read(3, 2))*DF[0]
                    - (I.Status.K.Read(2, 3) + I.Status.K.Read(3, 3))*DF[1]
                    - (I.Status.K.Read(2, 5) + I.Status.K.Read(3, 5))*DF[2];
            }
            else
            {
                // Bilinear Elastic Material
                for (int j = 0; j < I.Ncol * I.Nrow; j++)
                {
                    // Assumes Trasv_1 holds at least Ncol*Nrow springs; each increment is
                    // subtracted, so compressive spring increments give a positive DN.
                    DN = DN - I.Trasv_1[j].GetIncrForce();
                }
            }
            return DN;
        }
        /// <summary>
        /// Sums the current forces of the Ncol*Nrow springs in Trasv_1 with a minus sign. For
        /// spring forces -3 and -2, N is 5.
        /// </summary>
        public virtual double ComputeN(ref Interface I)
        {
            double N = 0;

            for (int j = 0; j < I.Ncol * I.Nrow; j++)
            {
                N = N - I.Trasv_1[j].GetForce();
            }
            return N;
        }

        /// <summary>
        /// Returns the total Area of the Trasv_1 springs whose Phase is none of the four excluded
        /// values; the accumulator is named N but holds an area.
        /// </summary>
        public virtual double ComputeAreaCorr(ref Interface I)
        {
            double N = 0;

            for (int j = 0; j < I.Ncol * I.Nrow; j++)
            {
                // A spring contributes only when all four inequalities hold, so a spring in any
                // one of those phases adds nothing.
                if (I.Trasv_1[j].Phase != (PhaseEnum)7 && I.Trasv_1[j].Phase != (PhaseEnum)9 && I.Trasv_1[j].Phase != (PhaseEnum)8 && I.Trasv_1[j].Phase != (PhaseEnum)1)
                {
                    N += I.Trasv_1[j].Area;
                }
            }
            return N;
        }

        /// <summary>
        /// Update Relative Displacements to Raw System Solution
        /// </summary>
        public override void UpdateUElem(LinearSystem A)
        {
            Interface I = this;
            // Each local dof k adds the sum over its afference entries of X[gdl - 1] * alfa. For
            // example, gdl 5, alfa 0.5 and X[4] = 0.02 add 0.01 to U[k]. The values are added to U
            // rather than assigned, so each solution must be applied once.
            for (int k = 0; k < I.DimAffTot; k++)
            {
                for (int i = 0; i < I.Aff[k].N; i++)
                {
                    // Read_Gdl gives 1-based dof numbers, while the solution vector is 0-based.
                    int ind = I.Aff[k].Read_Gdl(i) - 1;
                    I.Status.U[k] = I.Status.U[k] + A.GetX(ind) * I.Aff[k].Read_Alfa(i);
                }
            }
        }
        #endregion
        #region Stress
        /// <summary>
        /// Starts both resultants at zero and then adds the contributions of the four spring
        /// families in turn. Forces and moments are expressed in the local system whose origin sits
        /// at mid-length.
        /// </summary>
        public virtual void CalcolaRisultanti(out Vector3 Forze, out Vector3 Momenti)
        {
            Interface I = this;
            Forze = new();
            Momenti = new();
            CalcolaRisultanti(I, ResponseTypeEnum.InterfaceTransversal1, ref Forze, ref Momenti);
            CalcolaRisultanti(I, ResponseTypeEnum.InterfaceTransversal2, ref Forze, ref Momenti);
            CalcolaRisultanti(I, ResponseTypeEnum.InterfaceSlid, ref Forze, ref Momenti);
            CalcolaRisultanti(I, ResponseTypeEnum.InterfaceSlidOutOfPlan, ref Forze, ref Momenti);
        }
        /// <summary>
        /// Adds the contribution of one spring family to Forze and Momenti. A null family gives a
        /// count of zero and adds nothing. Transversal springs push along Y and create moments
        /// about Z and X. In-plane sliding pushes along X with no moment, and out-of-plane sliding
        /// pushes along Z and creates a moment about Y.
        /// </summary>
        public virtual void CalcolaRisultanti(Interface I, ResponseTypeEnum response, ref Vector3 Forze, ref Vector3 Momenti)
        {
            int count = 0;
            switch (response)
            {
                case ResponseTypeEnum.InterfaceTransversal1:
                    if (I.Trasv_1 != null)
                    {
                        count = I.Trasv_1.Count();
                    }
                    break;
                case ResponseTypeEnum.InterfaceTransversal2:
                    if (I.Trasv_2 != null)
                    {
                        count = I.Trasv_2.Count();
                    }
                    break;
                case ResponseTypeEnum.InterfaceSlid:
                    if (I.Slid != null)
                    {
                        count = I.Slid.Count();
                    }
                    break;
                case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                    if (I.SlidOutPlan != null)
                    {
                        count = I.SlidOutPlan.Count();
                    }
                    break;
            }
            if (count > 0)
            {
                ReferenceSystem LocalRef = new ReferenceSystem();
                // With the origin at Length/2, a spring centroid at local x = 0 gets an arm of
                // -Length/2, so moments are taken about the interface midpoint.
                LocalRef.Origin = new Vector3((float)I.Length / 2, 0, 0);

                Vector2 Vloc;
                Vector3 VbarLoc = new();
                float magnitude;

                for (int i = 0; i < count; i++)
                {
                    Vector2[] VintLoc = GetAreaTrasvSpringIntrinsicCoordinates(i, response);
                    if (response == ResponseTypeEnum.InterfaceTransversal1 || response == ResponseTypeEnum.InterfaceTransversal2)
                    {
                        VbarLoc.X = 0;
                        VbarLoc.Y = 0;
                        VbarLoc.Z = 0; 
                        // The arm of a transversal spring is the mean of its four corner points,
                        // which is the centroid of its area patch.
                        for (int j = 0; j < 4; j++)
                        {
                            Vloc = GetAreaTrasvSpringCoordinate(j, VintLoc);
                            VbarLoc = VbarLoc + LocalRef.GetVector3InLocalReferenceSystem(new Vector3(Vloc, 0));
                        }
                        VbarLoc /= 4;
                    }
                    else if (response == ResponseTypeEnum.InterfaceSlidOutOfPlan)
                    {
                        // Only the first two out-of-plane springs get an arm of plus or minus half
                        // the length; VbarLoc is declared outside the loop and is not cleared on
                        // this path.
                        if (i == 0)
                        {
                            VbarLoc.X = (float)I.Length / 2;
                        }
                        if (i == 1)
                        {
                            VbarLoc.X = -(float)I.Length / 2;
                        }
                    }
                    magnitude = 0;
                    switch (response)
                    {
                        case ResponseTypeEnum.InterfaceTransversal1:
                            magnitude = Convert.ToSingle(I.Trasv_1[i].F);
                            // When the first parent is a geometric Restraint and the spring is
                            // hysteretic, the force adds F0 to the spring's F. The moment below
                            // still uses only F.
                            if ((I.parentElement1 is Restraint) && ((Restraint)(I.parentElement1)).isGeo)
                            {
                                if (I.Trasv_1[i] is SpringHysteretic)
                                {
                                    Forze.Y = Forze.Y + magnitude + Convert.ToSingle(((SpringHysteretic)I.Trasv_1[i]).F0);
                                }
                                else
                                {
                                    Forze.Y = Forze.Y + magnitude;
                                }
                            }
                            else
                            {
                                Forze.Y = Forze.Y + magnitude;
                            }
                            // The X coordinate of the centroid is the arm for the moment about Z,
                            // and the Y coordinate is the arm for the moment about X.
                            Momenti.Z = Momenti.Z + magnitude * VbarLoc.X;
                            Momenti.X = Momenti.X + magnitude * VbarLoc.Y;
                            break;
                        case ResponseTypeEnum.InterfaceTransversal2:
                            magnitude = Convert.ToSingle(I.Trasv_2[i].F);
                            Forze.Y = Forze.Y + magnitude;
                            Momenti.Z = Momenti.Z + magnitude * VbarLoc.X;
                            Momenti.X = Momenti.X + magnitude * VbarLoc.Y;
                            break;
                        case ResponseTypeEnum.InterfaceSlid:
                            // Sliding forces enter with the opposite sign and add no moment.
                            magnitude = -Convert.ToSingle(I.Slid[i].F);
                            Forze.X = Forze.X + magnitude;
                            break;
                        case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                            magnitude = -Convert.ToSingle(I.SlidOutPlan[i].F);
                            Forze.Z = Forze.Z + magnitude;
                            Momenti.Y = Momenti.Y + magnitude * VbarLoc.X;
                            break;
                    }
                }
            }
        }
        #endregion
        #region set
        /// <summary>
        /// Sets up the interface between nodes n1Key and n2Key on faces indFace1 and indFace2 of e1
        /// and e2. NodeList must hold the four face corners, since edges are taken j to j+1 with 3
        /// wrapping to 0. The steps run in order: geometry and axes first, then SetSpring, then the
        /// afference dimensions and the state.
        /// </summary>
        public virtual void Set(ModelLibrary.Collections Collections, int n1Key, int n2Key, int MaterialKey1, int MaterialKey2, Element e1, Element e2, List<Vector3> NodeList, int indFace1, int indFace2)
        {
            Interface I = this;
            Node N1 = Collections.Nodes.Get(n1Key).GetAs<Node>();
            Node N2 = Collections.Nodes.Get(n2Key).GetAs<Node>();

            SortedList<int, ConstitutiveLawBase> CLL1 = new();
            SortedList<int, ConstitutiveLawBase> CLL2 = new();
            int i1, i2;
            i1 = 0; i2 = 0;
            ConstitutiveLawBase cllAux, cllGlobal;

            #region Building first material basic pseudo forces displacement law
            // Every law whose MaterialKey matches is cloned, so the springs own separate copies; a
            // law that matches both keys is cloned into both lists, which are keyed 0, 1, 2 and so
            // on.
            foreach (ConstitutiveLawBase cl in Collections.ConstitutiveLaws)
            {
                if (cl.MaterialKey == MaterialKey1)
                {
                    cllAux = ModelManagement.ObjectCopier.Clone(cl);
                    CLL1.Add(i1++, cllAux);
                }
                if (cl.MaterialKey == MaterialKey2)
                {
                    cllAux = ModelManagement.ObjectCopier.Clone(cl);
                    CLL2.Add(i2++, cllAux);
                }
            }

            // First() throws if the collection has no laws. The first law serves as the filler law
            // for rigid connections.
            cllGlobal = Collections.ConstitutiveLaws.First();
            if (e1.TypeElem == ElementTypeEnum.RigidConnection)
            {
                // A rigid side with fewer than six matched laws is padded with clones of the first
                // law up to key 6. For example, i1 = 2 adds keys 2 through 6, giving seven laws.
                if (i1 < 6) { for (; i1 < 7; i1++) { cllAux = ModelManagement.ObjectCopier.Clone(cllGlobal); CLL1.Add(i1, cllAux); } }
            }
            if (e2.TypeElem == ElementTypeEnum.RigidConnection)
            {
                if (i2 < 6) { for (; i2 < 7; i2++) { cllAux = ModelManagement.ObjectCopier.Clone(cllGlobal); CLL2.Add(i2, cllAux); } }
            }
            #endregion


            I.NodeKeys[0] = N1.Key;
            I.NodeKeys[1] = N2.Key;
            // Compute the normal to the two side parent elements
            for (int k = 0; k < 4; k++)
            {
                I.VInt3D[k] = NodeList[k];
            }
            Vector3 Normale;
            // The normal comes from the first two edges out of corner 0; when those are nearly
            // collinear (length under ToleranceNode/100), the edge to corner 3 is used instead.
            Normale = Vector3.Cross(NodeList[1] - NodeList[0], NodeList[2] - NodeList[0]);
            if (Normale.Length() < Operations.ToleranceNode / 100) Normale = Vector3.Cross(NodeList[1] - NodeList[0], NodeList[3] - NodeList[0]);
            Normale = Vector3.Normalize(Normale);

            // Each vPar is the face normal turned to the same side as the vector from that
            // element's centroid to corner 0, so it points away from that element.
            Vector3 vPar1 = Vector3.Normalize(Vector3.Dot(Normale, (Vector3.Normalize(NodeList[0] - e1.GetG()))) * Normale);
            Vector3 vPar2 = Vector3.Normalize(Vector3.Dot(Normale, (Vector3.Normalize(NodeList[0] - e2.GetG()))) * Normale);

            // If e2 is a rigid connection, the two sides are swapped so that the rigid element,
            // its normal and its laws become side 0; every later step uses the swapped e1, e2,
            // vPar and CLL.
            if (e2.TypeElem == ElementTypeEnum.RigidConnection)
            {
                I.ParentElementKey[0] = e2.Key; // on the side of node2
                I.ParentElementKey[1] = e1.Key;
                I.ParentTypeElement[0] = e2.TypeElem;
                I.ParentTypeElement[1] = e1.TypeElem;
                // inverti el'ordine degli elementi
                Element Eaux = e2;
                e2 = e1;
                e1 = Eaux;
                // inverti anche la normale e i links
                Normale = vPar2;
                vPar2 = vPar1;
                vPar1 = Normale;
                SortedList<int, ConstitutiveLawBase> CLLaux = CLL2;
                CLL2 = CLL1;
                CLL1 = CLLaux;
            }
            else
            {
                I.ParentElementKey[0] = e1.Key;
                I.ParentElementKey[1] = e2.Key;
                I.ParentTypeElement[0] = e1.TypeElem;
                I.ParentTypeElement[1] = e2.TypeElem;
            }

            Vector3[] normal = new Vector3[2];

            I.Ngroup = 1;
            Boolean n0 = false, n1 = false;
            Vector3 D0;
            // Searches the four edges for the one each node lies on. Thickness is that edge's
            // length and the normal is the edge direction; if several edges match, the last one
            // wins.
            for (int j = 0; j < NodeList.Count(); j++)
            {
                if (Operations.AlignNodes(N1.Point, NodeList[j], NodeList[(j < 3 ? j + 1 : 0)], -1) > 0)
                {
                    I.Thickness[0] = Operations.DistanceBetween(NodeList[j], NodeList[(j < 3 ? j + 1 : 0)]);
                    normal[0] = NodeList[j] - NodeList[(j < 3 ? j + 1 : 0)];
                    normal[0].Normalize();
                    n0 = true;
                }
                if (Operations.AlignNodes(N2.Point, NodeList[j], NodeList[(j < 3 ? j + 1 : 0)], -1) > 0)
                {
                    I.Thickness[1] = Operations.DistanceBetween(NodeList[j], NodeList[(j < 3 ? j + 1 : 0)]);
                    normal[1] = NodeList[j] - NodeList[(j < 3 ? j + 1 : 0)];
                    normal[1].Normalize();
                    n1 = true;
                }
            }
            // When either node matched no edge, its thickness and normal keep their earlier
            // values; only an error is logged and setup goes on.
            if (!n0 || !n1)
            {
                Logger.Log($"Error in Interface>Set(), " + $"Interface ID={Key} ({ParentElement1} - {ParentElement2}): unable to set the normals of the interface. " + $"The model is not geometrically consistent and should be ckecked. " + $"If you want to skip this message you can adopt a larger value of the tolerance" + $" ({Operations.ToleranceNode} cm) in Model>Advanced options>Tolerance node.", DebugLevel.Error);
            }

            // If the two edge directions, crossed with the node-to-node direction, point opposite
            // ways, normal[0] is reversed so both sides share one orientation.
            D0 = Vector3.Normalize(N2.Point - N1.Point);
            Vector3 normalPointing0 = Vector3.Cross(D0, normal[0]);
            Vector3 normalPointing1 = Vector3.Cross(D0, normal[1]);
            if (Vector3.Dot(normalPointing0, normalPointing1) < 0)
            {
                normal[0] = normal[0] * -1;
            }
            I.Length = Operations.DistanceBetween(N1.Point, N2.Point);
            // Grid size rounds up to an even count per Imax of half the extent. For Length = 10
            // and Imax = 2, 0.5*10/2 = 2.5, which truncates to 2, so Ncol = 2*(2+1) = 6, unless
            // DefaultValues.InterfaceNrow is larger.
            I.Ncol = Math.Max(UtilityLibrary.DefaultValues.InterfaceNrow, 2 * (((int)(0.5 * I.Length / I.Imax)) + 1));
            I.Nrow = Math.Max(UtilityLibrary.DefaultValues.InterfaceNrow, 2 * (((int)(0.5 * I.Thickness.Max() / I.Imax)) + 1));

            I.ReferenceSystem.Origin = N1.Point;

            // e1 runs from N1 to N2, e2 is normal to e1 and to the face edge, and e3 completes the
            // triad.
            I.ReferenceSystem.e1 = Operations.GetVersorByTwoPoints(N1.Point, N2.Point);
            I.ReferenceSystem.e2 = Vector3.Normalize(Vector3.Cross(I.ReferenceSystem.e1, normal[0]));
            I.ReferenceSystem.e3 = Vector3.Normalize(Vector3.Cross(I.ReferenceSystem.e1, I.ReferenceSystem.e2));

            // The component-wise product summed is the dot product of e2 and vPar2. When it is
            // positive, e2 and e3 are both reversed, which keeps the triad right-handed while
            // turning e2 against vPar2.
            Vector3 Ptest = Vector3.Multiply(I.ReferenceSystem.e2, vPar2);
            if (Ptest.X + Ptest.Y + Ptest.Z > 0)
            {
                I.ReferenceSystem.e3 = I.ReferenceSystem.e3 * -1;
                I.ReferenceSystem.e2 = I.ReferenceSystem.e2 * -1;
            }
            // GetVint2D depends on the reference system just set, so this must follow the axis
            // setup.
            for (int j = 0; j < 4; j++)
            {
                I.VInt2D[j] = I.GetVint2D(j);
            }
            // SetSpring receives the possibly swapped elements and law lists, so spring side 0
            // belongs to the rigid connection when there is one.
            SetSpring(Collections, ref I, e1, e2, N1, N2, CLL1, CLL2, indFace1, indFace2, false, false);

            I.Faces[0] = indFace1;
            I.Faces[1] = indFace2;
            I.DimAff[0] = Interface.GetFlexionalGdl();
            I.DimAff[1] = Interface.GetSlidingInplaneGdl();
            I.DimAff[2] = Interface.GetSlidingOutOfplaneGdl();
            I.DimAffTot = I.DimAff[0] + I.DimAff[1] + I.DimAff[2];
            // The afference list is reallocated with default entries only when it is missing or
            // too short; a longer existing list is kept.
            if (I.Aff == null || I.Aff.Count < I.DimAffTot)
            {
                I.Aff = Enumerable.Repeat(default(AfferenceMatrix), I.DimAffTot).ToList();
            }
            // The state is built only after DimAff and the springs exist, and SetInitial records
            // its starting values.
            I.Status = new InterfaceState(I, false);
            I.Status.SetInitial(I);

            // Registration on the parents happens under oLock, since one parent element can be
            // shared by several interfaces.
            lock (oLock)
            {
                e1.AssignInterfaceAfference(I.Key, indFace1);
                e2.AssignInterfaceAfference(I.Key, indFace2);
            }
        }
        /// <summary>
        /// Polygon-based variant with no end nodes: NodeKeys are set to 0, the grid comes from
        /// SetSpring's polygon overload, and the origin is the polygon barycentre. It keeps the law
        /// cloning, rigid-side swap and axis orientation of the node-based Set.
        /// </summary>
        public virtual void Set(ModelLibrary.Collections Collections, int MaterialKey1, int MaterialKey2, Element e1, Element e2, List<Vector3> NodeList, int indFace1, int indFace2, Polygon polygon, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            Interface I = this;
            

            SortedList<int, ConstitutiveLawBase> CLL1 = new();
            SortedList<int, ConstitutiveLawBase> CLL2 = new();
            int i1, i2;
            i1 = 0; i2 = 0;
            ConstitutiveLawBase cllAux, cllGlobal;

            #region Building first material basic pseudo forces displacement law
            foreach (ConstitutiveLawBase cl in Collections.ConstitutiveLaws)
            {
                if (cl.MaterialKey == MaterialKey1)
                {
                    cllAux = ModelManagement.ObjectCopier.Clone(cl);
                    CLL1.Add(i1, cllAux);
                    i1++;
                }
                if (cl.MaterialKey == MaterialKey2)
                {
                    cllAux = ModelManagement.ObjectCopier.Clone(cl);
                    CLL2.Add(i2, cllAux);
                    i2++;
                }
            }

            #region Building eventual global law
            cllGlobal = Collections.ConstitutiveLaws.First();
            if (e1.TypeElem == ElementTypeEnum.RigidConnection)
            {
                if (i1 < 6) { for (; i1 < 7; i1++) { cllAux = ModelManagement.ObjectCopier.Clone(cllGlobal); CLL1.Add(i1, cllAux); } }
            }
            if (e2.TypeElem == ElementTypeEnum.RigidConnection)
            {
                if (i2 < 6) { for (; i2 < 7; i2++) { cllAux = ModelManagement.ObjectCopier.Clone(cllGlobal); CLL2.Add(i2, cllAux); } }
            }
            #endregion
            #endregion


            I.NodeKeys[0] = 0;
            I.NodeKeys[1] = 0;
            for (int k = 0; k < 4; k++)
            {
                I.VInt3D[k] = NodeList[k];
            }
            Vector3 Normale;
            Normale = Vector3.Cross(NodeList[1] - NodeList[0], NodeList[2] - NodeList[0]);
            if (Normale.Length() < Operations.ToleranceNode / 100) Normale = Vector3.Cross(NodeList[1] - NodeList[0], NodeList[3] - NodeList[0]);
            Normale = Vector3.Normalize(Normale);

            Vector3 vPar1 = Vector3.Normalize(Vector3.Dot(Normale, (Vector3.Normalize(NodeList[0] - e1.GetG()))) * Normale);
            Vector3 vPar2 = Vector3.Normalize(Vector3.Dot(Normale, (Vector3.Normalize(NodeList[0] - e2.GetG()))) * Normale);

            if (e2.TypeElem == ElementTypeEnum.RigidConnection)
            {
                I.ParentElementKey[0] = e2.Key; // on the side of node2
                I.ParentElementKey[1] = e1.Key;
                I.ParentTypeElement[0] = e2.TypeElem;
                I.ParentTypeElement[1] = e1.TypeElem;
                // inverti el'ordine degli elementi
                Element Eaux = e2;
                e2 = e1;
                e1 = Eaux;
                // inverti anche la normale e i links
                Normale = vPar2;
                vPar2 = vPar1;
                vPar1 = Normale;
                SortedList<int, ConstitutiveLawBase> CLLaux = CLL2;
                CLL2 = CLL1;
                CLL1 = CLLaux;
            }
            else
            {
                I.ParentElementKey[0] = e1.Key;
                I.ParentElementKey[1] = e2.Key;
                I.ParentTypeElement[0] = e1.TypeElem;
                I.ParentTypeElement[1] = e2.TypeElem;
            }

            Vector3[] normal = new Vector3[2];

            // D0 follows the first face edge, from corner 0 to corner 1.
            Vector3 D0 = Vector3.Normalize(NodeList[1] - NodeList[0]);
            I.Ngroup = 1;
            Boolean n0 = false;
            Boolean n1 = false;
            // Takes the first edge whose direction has a dot product above 0.1 with D0 and sets
            // normal[0] to D0 crossed with that edge. Edge 0 runs from corner 1 back to corner 0,
            // so its dot product is -1 and it is always skipped.
            for (int j = 0; j < NodeList.Count(); j++)
            {
                normal[0] = Vector3.Normalize(NodeList[j] - NodeList[(j < 3 ? j + 1 : 0)]);

                if ((Vector3.Dot(normal[0], D0)) > 0.1)
                {
                    normal[0] = Vector3.Cross(D0, normal[0]);
                    n0 = true;
                    break;
                }
            }
            if (!n0)
            {
                Logger.Log("Error in InterfaceOperations>Set: Error in normal[0] not set", DebugLevel.Error);
            }
            if (!n1)
            {
                Logger.Log("Error in InterfaceOperations>Set: Error in normal[1] not set", DebugLevel.Error);
            }
            // The polygon barycentre is given in the 2D frame of the first three corners, with
            // corner 0 as origin, and is mapped to global coordinates.
            I.ReferenceSystem.Origin = Operations.VectorLocalToGlobal(NodeList[0], NodeList[1], NodeList[2], NodeList[0],
                new Vector3((float)polygon.Baricentro.X, (float)polygon.Baricentro.Y, 0));

            // Here e1 follows the first face edge instead of the node-to-node line.
            I.ReferenceSystem.e1 = Operations.GetVersorByTwoPoints(NodeList[0], NodeList[1]);
            I.ReferenceSystem.e2 = Vector3.Normalize(Vector3.Cross(I.ReferenceSystem.e1, normal[0]));
            I.ReferenceSystem.e3 = Vector3.Normalize(Vector3.Cross(I.ReferenceSystem.e1, I.ReferenceSystem.e2));

            Vector3 Ptest = Vector3.Multiply(I.ReferenceSystem.e2, vPar2);
            if (Ptest.X + Ptest.Y + Ptest.Z > 0)
            {
                I.ReferenceSystem.e3 = I.ReferenceSystem.e3 * -1;
                I.ReferenceSystem.e2 = I.ReferenceSystem.e2 * -1;
            }
            for (int j = 0; j < 4; j++)
            {
                I.VInt2D[j] = I.GetVint2D(j);
            }
            SetSpring(Collections, ref I, e1, e2, polygon, CLL1, CLL2, indFace1, indFace2, false, false);

            I.Faces[0] = indFace1;
            I.Faces[1] = indFace2;
            I.DimAff[0] = Interface.GetFlexionalGdl();
            I.DimAff[1] = Interface.GetSlidingInplaneGdl();
            I.DimAff[2] = Interface.GetSlidingOutOfplaneGdl();
            I.DimAffTot = I.DimAff[0] + I.DimAff[1] + I.DimAff[2];
            // Unlike the node-based overload, the afference list is always rebuilt here.
            I.Aff = Enumerable.Repeat(default(AfferenceMatrix), I.DimAffTot).ToList();
            I.Status = new InterfaceState(I, false);
            I.Status.SetInitial(I);
            e1.AssignInterfaceAfference(I.Key, indFace1);
            e2.AssignInterfaceAfference(I.Key, indFace2);
        }
        #endregion

    }
}
