/*
 * Builds and uses the springs of an interface between two elements. SetSpring picks constitutive
 * laws for each element from its face index and its material's orthotropy flags. It then fills the
 * transversal grid springs, one in-plane sliding spring and two out-of-plane sliding halves,
 * either combining both sides into one spring or keeping each side's spring apart, depending on
 * Ngroup. Geometry helpers map sub-regions of the intrinsic square [-1,1]² onto the interface
 * plane by bilinear interpolation of the VInt2D corners, giving spring areas and global vertices.
 * GetResistingForce and revertToLastCommit read the spring lists SetSpring fills and move values
 * between the linear system and the interface through the same Aff dof/alfa pairs.
 */
using MatrixManager;
using ModelLibrary;
using ModelManagement;
using ModelManagement.ComputationalElementsOperations;
using Objects.ConstitutiveLaw;
using Objects.Material;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using Microsoft.Xna.Framework;
using EventLoggerAndDebug;

namespace Objects
{
    public partial class Interface : ComputationalElement
    {
        #region Public Methods

        /// <summary>
        /// Changes both law lists in place, and the caller sees the changes because SortedList is a
        /// reference type: entries under keys 0, 2 and 5 can be replaced. Key 0 feeds the
        /// transversal springs, keys 2/3 the in-plane sliding spring and keys 5/6 the out-of-plane
        /// ones. Keys 4 and 7 are read only for faces 4 and 5 of sliding-orthotropic Quad elements.
        /// Springs are written into I's lists, while the area helpers called here run on this
        /// instance.
        /// </summary>
        public virtual void SetSpring(Collections collections, ref Interface I, Element e1, Element e2, Node n1, Node n2, SortedList<int, ConstitutiveLawBase> law1, SortedList<int, ConstitutiveLawBase> law2, int indFace1, int indFace2, bool UseL_Trasv = false, bool UseL_Sliding = false)
        {
            // A missing template, or one that is not a MasonryMaterial, gives null, and every
            // orthotropy test below then takes its plain else path.
            MasonryMaterial m1 = (collections.Templates.ContainsKey(e1.GetMaterialKey())) ? collections.Templates[e1.GetMaterialKey()] as MasonryMaterial : null;
            MasonryMaterial m2 = (collections.Templates.ContainsKey(e2.GetMaterialKey())) ? collections.Templates[e2.GetMaterialKey()] as MasonryMaterial : null;

            // Only logs and carries on; the indexed reads below still need each of their keys to
            // be present in the list.
            if (law1.Count < 6 || law2.Count < 6)
            {
                Logger.Log("Error100 in SetSpring");
            }

            // Flexural orthotropy on a Quad: for faces 0 and 2, PropOrthotropyParameter is called
            // on law 1 with law 0, and law 1 is then stored under key 0, so those faces'
            // transversal springs use law 1. Faces 1 and 3 call it on law 0 with law 1. Any other
            // face index changes nothing. Non-Quad or non-orthotropic elements take the faces 1/3
            // call.
            if (e1 is Quad && m1 != null && m1.FlexuralOrthotropyType)
            {
                switch (indFace1)
                {
                    case 0:
                    case 2:
                        law1[1].PropOrthotropyParameter(e1, I, law1[0]);
                        // From here keys 0 and 1 hold the same object, so later changes made
                        // through either key affect both.
                        law1[0] = law1[1];
                        break;
                    case 1:
                    case 3:
                        law1[0].PropOrthotropyParameter(e1, I, law1[1]);
                        break;
                    default:
                        break;
                }
            }
            else
                law1[0].PropOrthotropyParameter(e1, I, law1[1]);
            // Same selection for the second element, driven by its own material and face index.
            if (e2 is Quad && m2 != null && m2.FlexuralOrthotropyType)
            {
                switch (indFace2)
                {
                    case 0:
                    case 2:
                        law2[1].PropOrthotropyParameter(e2, I, law2[0]);
                        law2[0] = law2[1];
                        break;
                    case 1:
                    case 3:
                        law2[0].PropOrthotropyParameter(e2, I, law2[1]);
                        break;
                    default:
                        break;
                }
            }                
            else
                law2[0].PropOrthotropyParameter(e2, I, law2[1]);


            // Sliding orthotropy, in-plane laws: faces 0 to 3 call PropOrthotropyParameter on law
            // 2 with law 3. Faces 4 and 5 replace key 2 with law 4 without that call.
            // Non-orthotropic elements take the faces 0 to 3 call.
            if (e1 is Quad && m1 != null && m1.SlidingOrthotropyType)
            {
                switch (indFace1)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                        law1[2].PropOrthotropyParameter(e1, I, law1[3]);
                        break;
                    case 4:
                    case 5:
                        law1[2] = law1[4];
                        break;
                    default:
                        break;
                }
            }
            else
                law1[2].PropOrthotropyParameter(e1, I, law1[3]);
            if (e2 is Quad && m2 != null && m2.SlidingOrthotropyType)
            {
                switch (indFace2)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                        law2[2].PropOrthotropyParameter(e2, I, law2[3]);
                        break;
                    case 4:
                    case 5:
                        law2[2] = law2[4];
                        break;
                    default:
                        break;
                }
            }
            else
                law2[2].PropOrthotropyParameter(e2, I, law2[3]);
            // Same rule for the out-of-plane sliding laws, shifted to keys 5, 6 and 7.
            if (e1 is Quad && m1 != null && m1.SlidingOrthotropyType)
            {
                switch (indFace1)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                        law1[5].PropOrthotropyParameter(e1, I, law1[6]);
                        break;
                    case 4:
                    case 5:
                        law1[5] = law1[7];
                        break;
                    default:
                        break;
                }
            }
            else
                law1[5].PropOrthotropyParameter(e1, I, law1[6]);
            if (e2 is Quad && m2 != null && m2.SlidingOrthotropyType)
            {
                switch (indFace2)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                        law2[5].PropOrthotropyParameter(e2, I, law2[6]);
                        break;
                    case 4:
                    case 5:
                        law2[5] = law2[7];
                        break;
                    default:
                        break;
                }
            }                
            else
                law2[5].PropOrthotropyParameter(e2, I, law2[6]);

            // Lists are recreated full of nulls only when they are missing or their count differs
            // from the checked value, so a repeated call reuses them and the code below overwrites
            // the slots. The single-group sizes are Ncol*Nrow transversal springs, one in-plane
            // and two out-of-plane sliding springs.
            if (I.Ngroup == 1)
            {
                if (I.Trasv_1 == null || I.Trasv_1.Count != I.Ncol * I.Nrow) I.Trasv_1 = new List<Spring>(Enumerable.Repeat<Spring>(null, I.Ncol * I.Nrow));
                if (I.Slid == null || I.Slid.Count != 1) I.Slid = new List<Spring>(Enumerable.Repeat<Spring>(null, 1));
                if (I.SlidOutPlan == null || I.SlidOutPlan.Count != 2) I.SlidOutPlan = new List<Spring>(Enumerable.Repeat<Spring>(null, 2));
            }
            else
            {
                // Two-group layout: Trasv_2 has the same grid size as Trasv_1, and the sliding
                // lists are rebuilt with two and four entries so that each element keeps its own
                // springs.
                if (I.Trasv_2 == null || I.Trasv_2.Count != I.Ncol * I.Nrow) I.Trasv_2 = new List<Spring>(Enumerable.Repeat<Spring>(null, I.Ncol * I.Nrow));
                if (I.Slid == null || I.Slid.Count != 1) I.Slid = new List<Spring>(Enumerable.Repeat<Spring>(null, 2));
                if (I.SlidOutPlan == null || I.SlidOutPlan.Count != 2) I.SlidOutPlan = new List<Spring>(Enumerable.Repeat<Spring>(null, 4));
            }
            //N.B.: gli array sono ordinati anzitutto in funzione dei gruppi
            //il gruppo 1 occupa le prime posizioni, il gruppo 2 le successive.
            //all'interno di ogni gruppo gli array sono in ordine crescente lungo x fissato y.

            Spring[] springsTR = new Spring[2];
            Spring[] springsSD = new Spring[2];
            Spring[] springsSDbOutPlan = new Spring[2];

            Vector3[] v3 = new Vector3[4];

            // Zg comes from whichever element is a Restraint, checking e1 first; with no restraint
            // it stays 0 and is passed as 0 to every transversal spring.
            float Zg = 0;
            if (e1 is Restraint)
            {
                Zg = e1.GetAs<Restraint>().Zg;
            }
            else if (e2 is Restraint)
            {
                Zg = e2.GetAs<Restraint>().Zg;
            }

            // Outer loop over columns, inner loop over rows. Each pass builds one spring per
            // element for grid cell idx and then either combines them or stores them.
            for (int j = 0; j < I.Ncol; j++)
            {
                for (int i = 0; i < I.Nrow; i++)
                {
                    int idx = I.idx(i, j);
                    //Molle Trasv

                    springsTR[0] = SpringOperations.NewSpring(law1[0].Type);
                    springsTR[1] = SpringOperations.NewSpring(law2[0].Type);

                    // Both elements' springs for this cell are set from the same coordinates; they
                    // differ only in element, law, face index and target spring.
                    v3 = GetSpringCoordinate(idx);

                    //Molle Trasv Elemento 1
                    SpringOperations.SetInterfaceTrasvSpring(e1, I, v3, law1[0], springsTR[0], Zg, indFace1, UseL_Trasv);

                    //Molle Trasv Elemento 2
                    SpringOperations.SetInterfaceTrasvSpring(e2, I, v3, law2[0], springsTR[1], Zg, indFace2, UseL_Trasv);
                    if (I.Ngroup == 1)
                    {
                        // A Quad whose interface material key has a template stores a clone of
                        // element 2's spring. This test is checked before all the cases below.
                        if (e1.TypeElem == ElementTypeEnum.Quad && collections.Templates.ContainsKey(I.MaterialKey))
                        {
                            springsTR[0].Length = springsTR[1].Length;
                            I.Trasv_1[idx] = ObjectCopier.Clone<Spring>(springsTR[1]);
                        }
                        else
                        {
                            // Orthotropic macro-element against FEM or Spring: the combined spring
                            // is built from element 1's spring alone. Its K is then replaced by
                            // GetStiffnessInSerie of both springs' K, and a non-positive result is
                            // only logged.
                            if (e1.TypeElem == ElementTypeEnum.OrtoMacroElement && (e2.TypeElem == ElementTypeEnum.FEM || e2.TypeElem == ElementTypeEnum.Spring))
                            {
                                I.Trasv_1[idx] = SpringOperations.CombinationSpring(springsTR[0], springsTR[0], this.IsRestrained(ref I));
                                I.Trasv_1[idx].K = SpringOperations.GetStiffnessInSerie(springsTR[0].K, springsTR[1].K, this.IsRestrained(ref I), 1);
                                if (I.Trasv_1[idx].K <= 0)
                                    Logger.Log("K=0 Interface " + I.Key.ToString());
                            }
                            else if (e1.TypeElem == ElementTypeEnum.Restraint && e2.TypeElem != ElementTypeEnum.Restraint)
                            {
                                // A restraint on side 1 facing a non-restraint keeps only the
                                // restraint side's spring.
                                I.Trasv_1[idx] = ObjectCopier.Clone<Spring>(springsTR[0]);
                            }
                            else if (e1.TypeElem == ElementTypeEnum.Quad && springsTR[0].K > 0)
                            {
                                // A Quad that reached this point (one without an interface
                                // material template) keeps its own spring when K > 0, taking
                                // element 2's length. A Quad with K <= 0 falls through to the
                                // combination of both springs.
                                springsTR[0].Length = springsTR[1].Length;
                                I.Trasv_1[idx] = ObjectCopier.Clone<Spring>(springsTR[0]);
                            }
                            else
                                I.Trasv_1[idx] = SpringOperations.CombinationSpring(springsTR[0], springsTR[1], this.IsRestrained(ref I));
                        }

                        // For hysteretic springs, SetUltimateDisplacement is applied first with
                        // law1 and then with law2, and the two resulting Ur pairs are compared.
                        if (I.Trasv_1[I.idx(i, j)] is SpringHysteretic)
                        {
                            I.Trasv_1[I.idx(i, j)].SetUltimateDisplacement(law1[0], law1[0]);

                            double[] U1 = new double[2];
                            // Copied before the second SetUltimateDisplacement call so that U1
                            // keeps the values produced by law1.
                            Array.Copy(I.Trasv_1[I.idx(i, j)].GetUr(), U1, 2);

                            I.Trasv_1[I.idx(i, j)].SetUltimateDisplacement(law2[0], law2[0]);
                            double[] U2 = new double[2];
                            Array.Copy(I.Trasv_1[I.idx(i, j)].GetUr(), U2, 2);

                            // Ur[0] takes the smaller nonzero value, with the tensile curve type
                            // of the law it came from. On a tie, or when the smaller value is
                            // zero, nothing is overwritten. Example: U1[0] = 0.002 and U2[0] =
                            // 0.003 give 0.002 with law1's curve. U1[0] = 0 and U2[0] = 0.003
                            // match neither branch, so the state after the law2 call stays.
                            if ((U1[0] < U2[0]) && (U1[0] != 0))
                            {
                                ((SpringHysteretic)(I.Trasv_1[I.idx(i, j)])).Ur[0] = U1[0];
                                ((SpringHysteretic)(I.Trasv_1[I.idx(i, j)])).TensileCurveType = ((ConstitutiveLawHysteretic)law1[0]).TensileCurveType;
                            }
                            else if ((U2[0] < U1[0]) && (U2[0] != 0))
                            {
                                ((SpringHysteretic)(I.Trasv_1[I.idx(i, j)])).Ur[0] = U2[0];
                                ((SpringHysteretic)(I.Trasv_1[I.idx(i, j)])).TensileCurveType = ((ConstitutiveLawHysteretic)law2[0]).TensileCurveType;
                            }
                            // Ur[1] takes the larger nonzero value, with the compressive curve
                            // type of its law, under the same tie and zero rules. Example: U1[1] =
                            // -0.004 and U2[1] = -0.005 pick -0.004 from law1. initialize runs
                            // only after both choices are made.
                            if ((U1[1] > U2[1]) && (U1[1] != 0))
                            {
                                ((SpringHysteretic)(I.Trasv_1[I.idx(i, j)])).Ur[1] = U1[1];
                                ((SpringHysteretic)(I.Trasv_1[I.idx(i, j)])).CompressiveCurveType = ((ConstitutiveLawHysteretic)law1[0]).CompressiveCurveType;
                            }
                            else if ((U2[1] > U1[1]) && (U2[1] != 0))
                            {
                                ((SpringHysteretic)(I.Trasv_1[I.idx(i, j)])).Ur[1] = U2[1];
                                ((SpringHysteretic)(I.Trasv_1[I.idx(i, j)])).CompressiveCurveType = ((ConstitutiveLawHysteretic)law2[0]).CompressiveCurveType;
                            }

                            ((SpringHysteretic)(I.Trasv_1[I.idx(i, j)])).initialize();
                        }
                    }
                    else
                    {
                        // Two groups: each element keeps its own spring for the cell, element 1's
                        // in Trasv_1 and element 2's in Trasv_2, with no combination.
                        I.Trasv_1[I.idx(i, j)] = ObjectCopier.Clone<Spring>(springsTR[0]);
                        I.Trasv_2[I.idx(i, j)] = ObjectCopier.Clone<Spring>(springsTR[1]);
                    }
                }
            }

            //Molle per Sliding

            double cos = Operations.Cosd(45, 6);

            int t;
            // In-plane sliding law key: a non-orthotropic material uses key 2 when the absolute
            // projection of ReferenceSystemE2 on global Z exceeds cos, and key 3 otherwise.
            // Orthotropic or missing materials always use key 2, which the orthotropy step above
            // may already have replaced.
            if (m1 != null && !m1.SlidingOrthotropyType)
            {
                if (Math.Abs(Vector3.Dot(I.ReferenceSystemE2, Vector3.UnitZ)) > cos)
                    t = 2;
                else
                    t = 3;
            }
            else
                t = 2;

            springsSD[0] = SpringOperations.NewSpring(law1[t].Type);
            int t2;
            // Same choice for element 2, using the same axis test.
            if (m2 != null && !m2.SlidingOrthotropyType)
            {
                if (Math.Abs(Vector3.Dot(I.ReferenceSystemE2, Vector3.UnitZ)) > cos)
                    t2 = 2;
                else
                    t2 = 3;
            }
            else
                t2 = 2;
            springsSD[1] = SpringOperations.NewSpring(law2[t2].Type);

            // The in-plane sliding area is that of the whole interface (intrinsic square -1..1 in
            // both directions), and both sides share it.
            springsSD[0].Area = GetAreaSpring(0, ResponseTypeEnum.InterfaceSlid);
            springsSD[1].Area = springsSD[0].Area;

            // Each side's sliding spring is set from the same node pair and the same interface
            // reference system.
            SpringOperations.SetInterfaceSlidSpring(e1, I.ReferenceSystem, n1.Key, n2.Key, n1.Point, n2.Point, I, law1[t], springsSD[0], ModelOperations.CheckTorsionalModel(), indFace1, UseL_Sliding);
            SpringOperations.SetInterfaceSlidSpring(e2, I.ReferenceSystem, n1.Key, n2.Key, n1.Point, n2.Point, I, law2[t2], springsSD[1], ModelOperations.CheckTorsionalModel(), indFace2, UseL_Sliding);

            if (I.Ngroup == 1)
            {
                // One group: a restraint on side 1 facing a non-restraint keeps its own spring;
                // otherwise both sides are combined. The result always takes the full interface
                // length and ultimate displacements from both chosen laws.
                if (e1.TypeElem == ElementTypeEnum.Restraint && e2.TypeElem != ElementTypeEnum.Restraint)
                {
                    I.Slid[0] = ObjectCopier.Clone<Spring>(springsSD[0]);
                }
                else
                    I.Slid[0] = SpringOperations.CombinationSpring(springsSD[0], springsSD[1], this.IsRestrained(ref I));
                I.Slid[0].Length = I.Length;
                I.Slid[0].SetUltimateDisplacement(law1[t], law2[t2]);
            }
            else
            {
                // Two groups: each side's spring object is stored directly in slot 0 or 1, with no
                // clone and no combination.
                I.Slid[0] = springsSD[0];
                I.Slid[1] = springsSD[1];
            }



            //Molle per Sliding Fuori Piano

            int t3;
            // Out-of-plane law keys follow the in-plane rule, shifted to 5 and 6.
            if (m1 != null && !m1.SlidingOrthotropyType)
            {
                if (Math.Abs(Vector3.Dot(I.ReferenceSystemE2, Vector3.UnitZ)) > cos)
                    t3 = 5;
                else
                    t3 = 6;
            }
            else
                t3 = 5;
            springsSDbOutPlan[0] = SpringOperations.NewSpring(law1[t3].Type);

            int t4;
            if (m2 != null && !m2.SlidingOrthotropyType)
            {
                if (Math.Abs(Vector3.Dot(I.ReferenceSystemE2, Vector3.UnitZ)) > cos)
                    t4 = 5;
                else
                    t4 = 6;
            }
            else
                t4 = 5;
            springsSDbOutPlan[1] = SpringOperations.NewSpring(law2[t4].Type);

            // Out-of-plane areas are the two halves of the interface: intrinsic X from -1 to 0 for
            // index 0, and from 0 to 1 for index 1.
            springsSDbOutPlan[0].Area = GetAreaSpring(0, ResponseTypeEnum.InterfaceSlidOutOfPlan);
            springsSDbOutPlan[1].Area = GetAreaSpring(1, ResponseTypeEnum.InterfaceSlidOutOfPlan);

            if (I.Ngroup == 1)
            {
                // Both sides are set and combined once for SlidOutPlan[0], then set and combined
                // again with the same arguments for SlidOutPlan[1], so the two slots come from
                // separate CombinationSpring calls.
                SpringOperations.SetInterfaceSlidSpring(e1, I.ReferenceSystem, n1.Key, n2.Key, n1.Point, n2.Point, I, law1[t3], springsSDbOutPlan[0], ModelOperations.CheckTorsionalModel(), indFace1, UseL_Sliding);
                SpringOperations.SetInterfaceSlidSpring(e2, I.ReferenceSystem, n1.Key, n2.Key, n1.Point, n2.Point, I, law2[t4], springsSDbOutPlan[1], ModelOperations.CheckTorsionalModel(), indFace2, UseL_Sliding);

                if (e1.TypeElem == ElementTypeEnum.Restraint && e2.TypeElem != ElementTypeEnum.Restraint)
                {
                    I.SlidOutPlan[0] = ObjectCopier.Clone<Spring>(springsSDbOutPlan[0]);
                }
                else
                    I.SlidOutPlan[0] = SpringOperations.CombinationSpring(springsSDbOutPlan[0], springsSDbOutPlan[1], this.IsRestrained(ref I));

                SpringOperations.SetInterfaceSlidSpring(e1, I.ReferenceSystem, n1.Key, n2.Key, n1.Point, n2.Point, I, law1[t3], springsSDbOutPlan[0], ModelOperations.CheckTorsionalModel(), indFace1, UseL_Sliding);
                SpringOperations.SetInterfaceSlidSpring(e2, I.ReferenceSystem, n1.Key, n2.Key, n1.Point, n2.Point, I, law2[t4], springsSDbOutPlan[1], ModelOperations.CheckTorsionalModel(), indFace2, UseL_Sliding);

                if (e1.TypeElem == ElementTypeEnum.Restraint && e2.TypeElem != ElementTypeEnum.Restraint)
                {
                    I.SlidOutPlan[1] = ObjectCopier.Clone<Spring>(springsSDbOutPlan[0]);
                }
                else
                    I.SlidOutPlan[1] = SpringOperations.CombinationSpring(springsSDbOutPlan[0], springsSDbOutPlan[1], this.IsRestrained(ref I));

                // Area, length and ultimate displacement are assigned after combining. Slot 0 gets
                // half 0's area, slot 1 gets half 1's, and each gets half the interface length.
                // Example: Length 2 gives each out-of-plane spring length 1.
                I.SlidOutPlan[0].Area = springsSDbOutPlan[0].Area;
                I.SlidOutPlan[1].Area = springsSDbOutPlan[1].Area;

                I.SlidOutPlan[0].Length = I.Length / 2;
                I.SlidOutPlan[1].Length = I.Length / 2;

                I.SlidOutPlan[0].SetUltimateDisplacement(law1[t3], law2[t4]);
                I.SlidOutPlan[1].SetUltimateDisplacement(law1[t3], law2[t4]);
            }
            else
            {
                // Two groups: fresh springs are set per side. Element 1's spring is cloned into
                // slots 0 and 1 and element 2's into slots 2 and 3, and each pair then gets the
                // two half areas.
                springsSDbOutPlan[0] = SpringOperations.NewSpring(law1[t3].Type);
                springsSDbOutPlan[1] = SpringOperations.NewSpring(law2[t4].Type);

                SpringOperations.SetInterfaceSlidSpring(e1, I.ReferenceSystem, n1.Key, n2.Key, n1.Point, n2.Point, I, law1[t3], springsSDbOutPlan[0], ModelOperations.CheckTorsionalModel(), indFace1, UseL_Sliding);

                I.SlidOutPlan[0] = ObjectCopier.Clone<Spring>(springsSDbOutPlan[0]);
                I.SlidOutPlan[1] = ObjectCopier.Clone<Spring>(springsSDbOutPlan[0]);

                I.SlidOutPlan[0].Area = GetAreaSpring(0, ResponseTypeEnum.InterfaceSlidOutOfPlan);
                I.SlidOutPlan[1].Area = GetAreaSpring(1, ResponseTypeEnum.InterfaceSlidOutOfPlan);

                SpringOperations.SetInterfaceSlidSpring(e2, I.ReferenceSystem, n1.Key, n2.Key, n1.Point, n2.Point, I, law2[t4], springsSDbOutPlan[1], ModelOperations.CheckTorsionalModel(), indFace2, UseL_Sliding);

                I.SlidOutPlan[2] = ObjectCopier.Clone<Spring>(springsSDbOutPlan[1]);
                I.SlidOutPlan[3] = ObjectCopier.Clone<Spring>(springsSDbOutPlan[1]);

                I.SlidOutPlan[2].Area = GetAreaSpring(0, ResponseTypeEnum.InterfaceSlidOutOfPlan);
                I.SlidOutPlan[3].Area = GetAreaSpring(1, ResponseTypeEnum.InterfaceSlidOutOfPlan);
            }
        }

        /// <summary>
        /// True when either parent element type is Quad; SetSpring passes this flag to
        /// CombinationSpring and GetStiffnessInSerie.
        /// </summary>
        protected virtual bool IsRestrained(ref Interface I)
        {
            return (I.ParentTypeElement1 == ElementTypeEnum.Quad) || (I.ParentTypeElement2 == ElementTypeEnum.Quad);
        }

        /// <summary>
        /// Tags every spring with this interface's key and type, its index within its own list (so
        /// indices restart at 0 for each list) and its purpose. Trasv_2 is skipped when null; the
        /// other three lists must exist.
        /// </summary>
        public virtual void SetSpringProperty()
        {
            for (int i = 0; i < Trasv_1.Count; i++)
            {
                Trasv_1[i].SetSpringProperty(Key, this.TypeElem, i, SpringPurposeEnum.Transversal1);
            }
            if (this.Trasv_2 != null)
            {
                for (int i = 0; i < Trasv_2.Count; i++)
                {
                    Trasv_2[i].SetSpringProperty(Key, this.TypeElem, i, SpringPurposeEnum.Transversal2);
                }
            }
            for (int i = 0; i < Slid.Count; i++)
            {
                Slid[i].SetSpringProperty(Key, this.TypeElem, i, SpringPurposeEnum.Slid);
            }
            for (int i = 0; i < SlidOutPlan.Count; i++)
            {
                SlidOutPlan[i].SetSpringProperty(Key, this.TypeElem, i, SpringPurposeEnum.SlidOutOfPlan);
            }
        }

        /// <summary>
        /// Returns 0 when puntoInternoAPoligono finds p inside the first out-of-plane half's global
        /// vertices, and 1 otherwise. The result of the second test is not used, so a point outside
        /// both halves also gives 1.
        /// </summary>
        public virtual int GetIndSlidOutPlane(Vector3 p)
        {
            int indSlidOutPlane = 0;

            if (!Operations.puntoInternoAPoligono(GetVertAreaSpringCoordinates(indSlidOutPlane, ResponseTypeEnum.InterfaceSlidOutOfPlan), p, -1))
            {
                Operations.puntoInternoAPoligono(GetVertAreaSpringCoordinates(++indSlidOutPlane, ResponseTypeEnum.InterfaceSlidOutOfPlan), p, -1);
            }

            return indSlidOutPlane;
        }

        #endregion Public Methods

        #region Protected Methods

        #region Strengths

        /// <summary>
        /// Area of the points GetSpringCoordinate returns for cell idx(idRow, idSpring).
        /// </summary>
        private double GetAreaSpring(int idRow, int idSpring)
        {
            return Operations.Area(GetSpringCoordinate(idx(idRow, idSpring)), true);
        }

        /// <summary>
        /// Area, in the interface plane, of the sub-region picked by p and response. Example:
        /// InterfaceSlidOutOfPlan with p = 0 gives the area of the left half.
        /// </summary>
        protected virtual double GetAreaSpring(int p, ResponseTypeEnum response)
        {
            return Operations.Area(GetAreaSpringCoordinates(p, response), true);
        }

        /// <summary>
        /// Two steps: pick the intrinsic corners for p and response, then map each corner through
        /// the bilinear interpolation of VInt2D.
        /// </summary>
        protected virtual Vector2[] GetAreaSpringCoordinates(int p, ResponseTypeEnum response)
        {
            Vector2[] o = GetAreaTrasvSpringIntrinsicCoordinates(p, response);
            return GetAreaTrasvSpringCoordinates(o);
        }

        /// <summary>
        /// Same mapping for a transversal cell given by 1-based row and column numbers; passing two
        /// ints selects the grid overload.
        /// </summary>
        private Vector2[] GetTrasvSpringCoordinates(int idRow, int idSpring)
        {
            Vector2[] o = GetAreaTrasvSpringIntrinsicCoordinates(idRow, idSpring);
            return GetAreaTrasvSpringCoordinates(o);
        }

        /// <summary>
        /// Maps each corner onto the interface plane, lifts it into the local frame with 2D X and Y
        /// as local X and Z and local Y set to zero, then converts it to global coordinates through
        /// ReferenceSystem.
        /// </summary>
        internal Vector3[] GetVertAreaSpringCoordinates(int p, ResponseTypeEnum response)
        {
            Interface I = this;

            Vector2[] Vv = GetAreaTrasvSpringIntrinsicCoordinates(p, response);
            Vector2 areaCorner = new Vector2();
            Vector3[] vout = new Vector3[4];
            for (int t = 0; t < 4; t++)
            {
                areaCorner = GetAreaTrasvSpringCoordinate(t, Vv);

                vout[t] = new Vector3(areaCorner.X, 0, areaCorner.Y);
                vout[t] = I.ReferenceSystem.GetVector3InGlobalReferenceSystem(vout[t]);
            }

            return vout;
        }

        /// <summary>
        /// Maps the four intrinsic corners in turn, so the output keeps the corner order of vert.
        /// </summary>
        private Vector2[] GetAreaTrasvSpringCoordinates(Vector2[] vert)
        {
            Vector2[] o = new Vector2[4];
            for (int t = 0; t < 4; t++)
            {
                o[t] = GetAreaTrasvSpringCoordinate(t, vert);
            }

            return o;
        }

        /// <summary>
        /// Bilinear interpolation of the four VInt2D corners, which sit at intrinsic (-1,-1),
        /// (1,-1), (1,1) and (-1,1). Example: (0,0) gives their average, (1,-1) gives exactly
        /// VInt2D[1], and (0,-1) gives the midpoint of VInt2D[0] and VInt2D[1].
        /// </summary>
        internal Vector2 GetAreaTrasvSpringCoordinate(int t, Vector2[] vert)
        {
            Interface I = this;
            Vector2 x = I.VInt2D[0] * (1 - vert[t].X) * (1 - vert[t].Y) / 4 + I.VInt2D[1] * (1 + vert[t].X) * (1 - vert[t].Y) / 4 + I.VInt2D[2] * (1 + vert[t].X) * (1 + vert[t].Y) / 4 + I.VInt2D[3] * (1 - vert[t].X) * (1 + vert[t].Y) / 4;
            return x;
        }

        /// <summary>
        /// Every branch lists the corners in the same order as the VInt2D corners, starting at the
        /// (-1,-1) side. A response type not listed leaves all four corners at (0,0).
        /// </summary>
        internal Vector2[] GetAreaTrasvSpringIntrinsicCoordinates(int p, ResponseTypeEnum response)
        {
            Interface I = this;

            Vector2[] o = new Vector2[4];
            switch (response)
            {
                case ResponseTypeEnum.Traslation:
                case ResponseTypeEnum.InterfaceTransversal1:
                case ResponseTypeEnum.InterfaceTransversal2:
                case ResponseTypeEnum.InterfaceTransversal1Phase:
                case ResponseTypeEnum.InterfaceTransversal2Phase:
                case ResponseTypeEnum.Traslation_1_2:
                    // p is a 0-based row-major index with Ncol cells per row, turned into a
                    // 1-based row i and column j. Example: Ncol = 3 and p = 4 give i = 2, j = 2; p
                    // = 2 gives i = 1, j = 3.
                    int i = p / I.Ncol + 1;
                    int j = p + 1 - (i - 1) * I.Ncol;
                    o = GetAreaTrasvSpringIntrinsicCoordinates(i, j);
                    break;

                case ResponseTypeEnum.InterfaceSlid:
                case ResponseTypeEnum.InterfaceSlidPhase:
                case ResponseTypeEnum.SlidingTheta:
                    o[0].X = -1;
                    o[0].Y = -1;
                    o[1].X = 1;
                    o[1].Y = -1;
                    o[2].X = 1;
                    o[2].Y = 1;
                    o[3].X = -1;
                    o[3].Y = 1;
                    break;

                case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                case ResponseTypeEnum.InterfaceSlidOutOfPlanPhase:
                case ResponseTypeEnum.SlidingThetaOutPlane:
                    // p = 0 selects intrinsic X from -1 to 0; every other p selects X from 0 to 1.
                    switch (p)
                    {
                        case 0:
                            o[0].X = -1;
                            o[0].Y = -1;
                            o[1].X = 0;
                            o[1].Y = -1;
                            o[2].X = 0;
                            o[2].Y = 1;
                            o[3].X = -1;
                            o[3].Y = 1;
                            break;

                        default:
                            o[0].X = 0;
                            o[0].Y = -1;
                            o[1].X = 1;
                            o[1].Y = -1;
                            o[2].X = 1;
                            o[2].Y = 1;
                            o[3].X = 0;
                            o[3].Y = 1;
                            break;
                    }
                    break;
            }

            return o;
        }

        /// <summary>
        /// Splits the intrinsic square into Ncol by Nrow equal cells and returns the corners of the
        /// 1-based cell (idRow, idSpring). Example: Ncol = 4, Nrow = 2, idRow = 1, idSpring = 2
        /// give X from -0.5 to 0 and Y from -1 to 0.
        /// </summary>
        private Vector2[] GetAreaTrasvSpringIntrinsicCoordinates(int idRow, int idSpring)
        {
            Interface I = this;

            Vector2[] o = new Vector2[4];
            o[0].X = (idSpring - 1) * 2f / I.Ncol - 1f;
            o[0].Y = (idRow - 1) * 2f / I.Nrow - 1f;
            o[1].X = (idSpring) * 2f / I.Ncol - 1f;
            o[1].Y = ((idRow - 1f)) * 2f / I.Nrow - 1f;
            o[2].X = (idSpring) * 2f / I.Ncol - 1f;
            o[2].Y = (idRow) * 2f / I.Nrow - 1f;
            o[3].X = (idSpring - 1f) * 2f / I.Ncol - 1f;
            o[3].Y = (idRow) * 2f / I.Nrow - 1f;

            return o;
        }

        #endregion Strengths

        #endregion Protected Methods

        /// <summary>
        /// ListSpring concorda con LinearSystem, Linear System è definito con vettori di Dim DoF
        /// Es. ListAff<0,0,1,1,2,4,5,6>, LinearSystem {p[0], p[0], p[1], p[1],..., p[7]}
        /// </summary>
        public void revertToLastCommit(LinearSystem LS)
        {
            Interface I = this;

            //Aggiornamento deformazione ultima
            for (int JJ = 0; JJ < I.DimAffTot; JJ++)
            {
                // Adds to U rather than setting it: each affinity JJ gains the sum of alfa times
                // the solution value of each of its dofs, which are numbered from 1. Example: dofs
                // 5 and 6 with alfa 1 and 0.5, X[4] = 0.01 and X[5] = 0.02 add 0.02 to U[JJ]. Two
                // calls with the same LS add it twice.
                for (int ii = 0; ii < I.Aff[JJ].N; ii++)
                {
                    int Gdl_i = I.Aff[JJ].Read_Gdl(ii) - 1; //Gdl dell'ii-esimo elemento dell'afferenza JJ
                    I.Status.U[JJ] += LS.GetX(Gdl_i) * I.Aff[JJ].Read_Alfa(ii); //Aggiorna lo spostamento di JJ
                }
            }

            // After the displacements are accumulated, every spring group is reset to its
            // committed state.
            for (int ii = 0; ii < Trasv_1.Count; ii++)
            {
                Trasv_1[ii].RevertToLastCommit();
            }

            // Trasv_2 exists only in the two-group layout, so it may be null; the other lists are
            // expected to be filled by SetSpring.
            if (Trasv_2 != null)
            {
                for (int ii = 0; ii < Trasv_2.Count; ii++)
                {
                    Trasv_2[ii].RevertToLastCommit();
                }
            }

            for (int ii = 0; ii < Slid.Count; ii++)
            {
                Slid[ii].RevertToLastCommit();
            }

            for (int ii = 0; ii < SlidOutPlan.Count; ii++)
            {
                SlidOutPlan[ii].RevertToLastCommit();
            }
        }

        /// <summary>
        /// When a dof is given, the base implementation handles the whole call. Otherwise the
        /// spring forces are gathered per affinity into RigidQMolle, which is written at indices 0
        /// to 11 and so needs DimAffTot of at least 12, and then spread over the system.
        /// </summary>
        public override void GetResistingForce(LinearSystem A, int? Gdl = null)
        {
            if (Gdl != null)
            {
                base.GetResistingForce(A, Gdl);
                return;
            }

            Interface I = this;

            Spring spring;
            double[] RigidQMolle = new double[I.DimAffTot];
            // Only Trasv_1 contributes transversal forces. Each spring's force is weighted by its
            // Getdj and Getdi factors over the interface length and by its eccentricity.
            for (int i = 0; i < I.Nrow; i++)
            {
                for (int j = 0; j < I.Ncol; j++)
                {
                    spring = I.Trasv_1[I.idx(i, j)];
                    if (!I.InterfacciaVincolata())
                    {
                        // The index sums evaluate to 3, 3, 2 and 4, so entry 3 collects both the
                        // dj and the di term. Example with force 10, dj = 0.3, di = 0.2 and Length
                        // 1: entry 3 gains 5, entry 2 loses 3 and entry 4 loses 2.
                        RigidQMolle[0 + 3] += spring.GetForce() * I.Getdj(i, j) / I.Length;
                        RigidQMolle[1 + 2] += spring.GetForce() * I.Getdi(i, j) / I.Length;
                        RigidQMolle[2 + 0] += -spring.GetForce() * I.Getdj(i, j) / I.Length;
                        RigidQMolle[3 + 1] += -spring.GetForce() * I.Getdi(i, j) / I.Length;
                    }
                    else
                    {
                        // When InterfacciaVincolata holds, entry 3 is as above, entry 2 takes
                        // minus both terms, and entry 4 gets 0.5·F·(dj − di). With the same
                        // numbers, entry 2 loses 5 and entry 4 gains 0.5.
                        RigidQMolle[0 + 3] += spring.GetForce() * I.Getdj(i, j) / I.Length;
                        RigidQMolle[1 + 2] += spring.GetForce() * I.Getdi(i, j) / I.Length;
                        RigidQMolle[2 + 0] += (-spring.GetForce() * I.Getdi(i, j) / I.Length - spring.GetForce() * I.Getdj(i, j) / I.Length);
                        RigidQMolle[3 + 1] += 0.5 * I.Length * (spring.GetForce() * I.Getdj(i, j) / I.Length - spring.GetForce() * I.Getdi(i, j) / I.Length);
                    }
                    // Eccentricity moments: entries 4 and 5 get equal and opposite shares, and
                    // entry 4's share adds to what it took above.
                    RigidQMolle[4] += spring.GetForce() * I.EccSpring(i, j);
                    RigidQMolle[5] += -spring.GetForce() * I.EccSpring(i, j);
                }
            }

            // In-plane sliding uses Slid[0] only, putting equal and opposite force on entries 6
            // and 7.
            spring = I.Slid[0];

            RigidQMolle[6] += spring.GetForce();
            RigidQMolle[7] += -spring.GetForce();

            double d1 = 0;
            double d2 = 0;
            // d1 and d2 come from ComputeDistSpring and cross-weight the two out-of-plane forces:
            // entry 8 uses (d2, d1), entry 9 uses (d1, d2), and entries 10 and 11 subtract the
            // same sums. Example: d1 = 0.25, d2 = 0.75 and forces 4 and 8 give +5 to entry 8, +7
            // to entry 9, -5 to entry 10 and -7 to entry 11.
            ComputeDistSpring(I, ref  d1, ref d2);

            RigidQMolle[8] += d2 * I.SlidOutPlan[0].GetForce() + d1 * I.SlidOutPlan[1].GetForce();
            RigidQMolle[9] += d1 * I.SlidOutPlan[0].GetForce() + d2 * I.SlidOutPlan[1].GetForce();
            RigidQMolle[10] -= d2 * I.SlidOutPlan[0].GetForce() + d1 * I.SlidOutPlan[1].GetForce();
            RigidQMolle[11] -= d1 * I.SlidOutPlan[0].GetForce() + d2 * I.SlidOutPlan[1].GetForce();

            // Each affinity entry is spread over its dofs using the same dof numbering and alfa
            // weights as revertToLastCommit.
            for (int idB = 0; idB < I.DimAffTot; idB++)
            {
                for (int ii = 0; ii < I.Aff[idB].N; ii++)
                {
                    int Gdl_i = I.Aff[idB].Read_Gdl(ii) - 1;
                    //Il segno è negativo perchè le forze di richiamo sono negative E quelle esterne nelle righe dal 1° al 51° sono negative!
                    A.Sumb(Gdl_i, -RigidQMolle[idB] * I.Aff[idB].Read_Alfa(ii));
                }
            }
            RigidQMolle = null;
        }
    }
}
