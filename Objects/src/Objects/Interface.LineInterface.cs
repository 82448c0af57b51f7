/*
 * Builds a line-shaped continuity interface between two parent elements and fills it with springs
 * in three directions: transverse, in-plane sliding and out-of-plane sliding. SetLineInterface
 * gathers cloned constitutive laws for each side, lays out the interface corners and a local
 * reference system from the two end nodes, and then hands off to a SetSpring overload. On first
 * setup it also sizes the afference data and registers the interface on both parents. The
 * polygon-based SetSpring adjusts the law lists by face index and orthotropy flags, creates one
 * transverse spring per mesh triangle plus the sliding springs, and either merges the two sides or
 * keeps them apart depending on Ngroup. It reads the law lists by fixed keys: 0–1 transverse, 2–4
 * sliding and 5–7 out-of-plane.
 */
using EventLoggerAndDebug;
using MatrixManager;
using ModelLibrary;
using ModelManagement;
using ModelManagement.ComputationalElementsOperations;
using Objects.Material;
using SectionBuilderCore.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using TriangleNet.Data;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using Xna=Microsoft.Xna.Framework;
using XNALibrary;

namespace Objects
{
    public partial class Interface : ComputationalElement
    {
        #region PUBLIC FUNCTION
        /// <summary>
        /// Funzione di settaggio dell'interfaccia di continuità orizzontale in cui, dati i parametri richiesti, viene generata la geometria
        /// delle molle e vengono settati i vincoli
        /// </summary>
        /// <param name="Collections">la collection del modello in cui andrò ad aggiungere l'interfaccia</param>
        /// <param name="n1Key">la chiave del nodo sinistro</param>
        /// <param name="n2Key">la chiave del nodo destro</param>
        /// <param name="e1">l'elemento padre sinistro</param>
        /// <param name="e2">l'elemento padre destro</param>
        /// <param name="Thickness">lo spessore dell'interfaccia</param>
        /// <param name="Normal">norma unitaria della normale all'interfaccia</param>
        /// <param name="indFace1">indice faccia elemento padre 1</param>
        /// <param name="indFace2">indice faccia elemento padre 2</param>
        public virtual void SetLineInterface(Collections Collections, int n1Key, int n2Key, int MaterialKey1, int MaterialKey2, Element e1,  Element e2, double Thickness, Xna.Vector3 Normal, int indFace1, int indFace2)
        {
            Interface I = this;
            // Both node keys must exist in Collections.Nodes; the two nodes supply the end points
            // for the corners, the length and the reference-system origin.
            Node n1 = Collections.Nodes.Get(n1Key).GetAs<Node>();
            Node n2 = Collections.Nodes.Get(n2Key).GetAs<Node>();
            // Per-side law lists are keyed 0, 1, 2, ... in the order the laws are met, and
            // SetSpring later reads them by fixed keys, so the order of
            // Collections.ConstitutiveLaws decides which law ends up in each slot.
            SortedList<int, ConstitutiveLaw.ConstitutiveLawBase> law1 = new SortedList<int, ConstitutiveLaw.ConstitutiveLawBase>();
            SortedList<int, ConstitutiveLaw.ConstitutiveLawBase> law2 = new SortedList<int, ConstitutiveLaw.ConstitutiveLawBase>();
            int cnt1 = 0 ;
            int cnt2 = 0;

            // One pass over all laws fills both lists. A law whose MaterialKey equals both
            // MaterialKey1 and MaterialKey2 is cloned into each list, so the two sides never share
            // a law object.
            foreach(ConstitutiveLaw.ConstitutiveLawBase law in Collections.ConstitutiveLaws)
            {
                // Laws tagged TideInterface, InterfaceInPlane or InterfaceOutOfPlane are skipped,
                // so only the material's own laws are taken. Each law is cloned, so later in-place
                // edits such as PropOrthotropyParameter do not touch the model's copy.
                if (law.MaterialKey == MaterialKey1 && law.Collocation != ConstitutiveLawCollocation.TideInterface
                    && law.Collocation != ConstitutiveLawCollocation.InterfaceInPlane && law.Collocation != ConstitutiveLawCollocation.InterfaceOutOfPlane)
                {
                    ConstitutiveLaw.ConstitutiveLawBase law_temp = ObjectCopier.Clone(law);
                    law1.Add(cnt1, law_temp);
                    cnt1++;
                }
                if (law.MaterialKey == MaterialKey2 && law.Collocation != ConstitutiveLawCollocation.TideInterface
                    && law.Collocation != ConstitutiveLawCollocation.InterfaceInPlane && law.Collocation != ConstitutiveLawCollocation.InterfaceOutOfPlane)
                {
                    ConstitutiveLaw.ConstitutiveLawBase law_temp = ObjectCopier.Clone(law);
                    law2.Add(cnt2, law_temp);
                    cnt2++;
                }

                // For a Wall_3nodes parent, every law with a negative MaterialKey is added eight
                // times as separate clones, on eight consecutive keys starting at the current
                // count.
                if(e1.TypeElem == ElementTypeEnum.Wall_3nodes) 
                {
                    if(law.MaterialKey < 0)
                    {
                        for(int i=0;i<8;i++)
                        {
                            ConstitutiveLaw.ConstitutiveLawBase law_temp = ObjectCopier.Clone(law);
                            law1.Add(cnt1, law_temp);
                            cnt1++;
                        }   
                    }
                }

                if(e2.TypeElem == ElementTypeEnum.Wall_3nodes) 
                {
                    if (law.MaterialKey < 0)
                    {
                        for (int i = 0; i < 8; i++)
                        {
                            ConstitutiveLaw.ConstitutiveLawBase law_temp = ObjectCopier.Clone(law);
                            law2.Add(cnt2, law_temp);
                            cnt2++;
                        }
                    }
                }
               
            }
            

            // The key order sets the direction of the local e1 axis below, which runs from n1 to
            // n2.
            I.NodeKeys[0] = n1.Key;
            I.NodeKeys[1] = n2.Key;
           
            // The corners are built here only when MaterialKey is zero. They form a strip of width
            // Thickness centred on the n1–n2 line, offset half the thickness each way along
            // Normal, in the order n1−, n2−, n2+, n1+. For any other key, VInt3D keeps whatever it
            // already held.
            if (I.MaterialKey == 0) // Con interfaccia virtuale si dipingono solo due vertici
            {
                I.VInt3D[0] = n1.Point - 0.5f * Convert.ToSingle(Thickness) * Normal;
                I.VInt3D[1] = n2.Point - 0.5f * Convert.ToSingle(Thickness) * Normal;
                I.VInt3D[2] = n2.Point + 0.5f * Convert.ToSingle(Thickness) * Normal;
                I.VInt3D[3] = n1.Point + 0.5f * Convert.ToSingle(Thickness) * Normal;

            }

            // When e2 is a Wall_3nodes element, the parents and their law lists are swapped. From
            // here on the wall is always the local e1 and its laws are law1, so
            // ParentElementKey[0], Faces[0] and e1 all refer to the same element. indFace1 and
            // indFace2 are not swapped.
            if(e2.TypeElem == ElementTypeEnum.Wall_3nodes) //allineamento parenti per orientazione molle
            {
                I.ParentElementKey[0] = e2.Key;
                I.ParentElementKey[1] = e1.Key;
                I.ParentTypeElement[0] = e2.TypeElem;
                I.ParentTypeElement[1] = e1.TypeElem;

                Element etemp = e2; e2 = e1; e1 = etemp;
                SortedList<int, ConstitutiveLaw.ConstitutiveLawBase> lawtemp = law2; law2 = law1; law1 = lawtemp;
            }
            else
            {
                I.ParentElementKey[0] = e1.Key;
                I.ParentElementKey[1] = e2.Key;
                I.ParentTypeElement[0] = e1.TypeElem;
                I.ParentTypeElement[1] = e2.TypeElem;
            }

            // Holds one unit direction per end node, taken from the VInt3D edge that passes
            // through that node.
            Xna.Vector3[] axis0 = new Xna.Vector3[2];

            // Ngroup 1 is the value on which the polygon SetSpring merges both sides into single
            // springs.
            I.Ngroup = 1;
            // Both end thicknesses start at the given value; each is overwritten below by the
            // length of the edge that matches its node.
            I.Thickness[0] = Thickness;
            I.Thickness[1] = Thickness;

            bool found1 = false;
            bool found2 = false;

            // Walks the four closed edges of the quad: 0-1, 1-2, 2-3 and 3-0, the last through the
            // wrap to index 0. If several edges match a node, the last match wins. If none match,
            // that thickness keeps its start value and that axis stays zero.
            for (int i = 0; i < I.VInt3D.Count(); i++)
            {
                if (Operations.AlignNodes(n1.Point, I.VInt3D[i], I.VInt3D[i < 3 ? i + 1 : 0]) > 0)
                {
                    I.Thickness[0] = Operations.DistanceBetween(I.VInt3D[i], I.VInt3D[i < 3 ? i + 1 : 0]);

                    axis0[0] = I.VInt3D[i] - I.VInt3D[(i < 3) ? i + 1 : 0];
                    axis0[0].Normalize();
                    found1 = true;
                }

                if (Operations.AlignNodes(n2.Point, I.VInt3D[i], I.VInt3D[i < 3 ? i + 1 : 0]) > 0)
                {
                    I.Thickness[1] = Operations.DistanceBetween(I.VInt3D[i], I.VInt3D[i < 3 ? i + 1 : 0]);

                    axis0[1] = I.VInt3D[i] - I.VInt3D[i < 3 ? i + 1 : 0];
                    axis0[1].Normalize();
                    found2 = true;
                }

            }

            // A missing axis is only logged; the zero vector then flows into the cross products
            // and the reference system below.
            if (!found1)
            {
                Logger.Log("Error in InterfaceOperations>Set: Error in normal[0] not set", DebugLevel.Severe);
            }


            if (!found2)
            {
                Logger.Log("Error in InterfaceOperations>Set: Error in normal[1] not set", DebugLevel.Severe);
            }

            // Makes both end axes point the same way across the line. Each axis is crossed with
            // the n1→n2 direction, and if the two results point opposite ways, axis0[0] is
            // reversed. Example: with n1→n2 along +X, axis0[0] = +Z and axis0[1] = −Z give cross
            // products −Y and +Y, a dot product of −1, so axis0[0] becomes −Z.
            Xna.Vector3 norm = Xna.Vector3.Normalize(n2.Point - n1.Point);
            Xna.Vector3 checkNorm1 = Xna.Vector3.Cross(norm, axis0[0]);
            Xna.Vector3 checkNorm2 = Xna.Vector3.Cross(norm, axis0[1]);

            if (Xna.Vector3.Dot(checkNorm1, checkNorm2) < 0)
            {
                axis0[0] = axis0[0] * -1;
            }

            // Trovo la lunghezza, il numero di colonne e il numero di righe delle molle trasversali che compongono
            // l'interfaccia di continuità
            I.Length = Operations.DistanceBetween(n1.Point, n2.Point);

            // The column count is always even and at least 2 for a non-negative length: half the
            // length over Imax, truncated, plus one, then doubled. Example: Length 3 and Imax 1
            // give 0.5·3/1 = 1.5, truncated to 1, plus 1 = 2, times 2 = 4 columns.
            I.Ncol = 2 * ((int)(0.5 * I.Length / I.Imax) + 1);
            I.Nrow = 1;

            // The local frame has its origin at n1, e1 along the line, e2 normal to both the line
            // and axis0[0], and e3 completing the triad.
            I.ReferenceSystem.Origin = n1.Point;
            I.ReferenceSystem.e1 = Operations.GetVersorByTwoPoints(n1.Point, n2.Point);
            I.ReferenceSystem.e2 = Xna.Vector3.Normalize(Xna.Vector3.Cross(I.ReferenceSystem.e1, axis0[0]));

            // e2 is turned to point from e1's GetG point toward e2's, so it always faces the
            // second parent in the order set after the swap above.
            if (Xna.Vector3.Dot(e2.GetG() - e1.GetG(), I.ReferenceSystem.e2) < 0)
            {
                I.ReferenceSystem.e2 = I.ReferenceSystem.e2 * -1;
            }

            // e3 is derived last so it is built from the final, possibly flipped, e2.
            I.ReferenceSystem.e3 = Xna.Vector3.Normalize(Xna.Vector3.Cross(I.ReferenceSystem.e1, I.ReferenceSystem.e2));

            // An invalid frame is only logged; setup continues with it.
            if (!I.ReferenceSystem.IsValid())
            {
                Logger.Log("Error in SetLineInterface: ReferenceSystem is not valid", DebugLevel.Severe);
            }

            // The four 2D vertices are filled from GetVint2D only after the reference system is
            // complete.
            for (int i = 0; i < 4; i++)
            {
                I.VInt2D[i] = I.GetVint2D(i);
            }

            // Calls the SetSpring overload that takes the two end nodes, with both
            // influence-length flags set, passing the possibly swapped parents and law lists.
            SetSpring(Collections, ref I, e1, e2, n1, n2, law1, law2, indFace1, indFace2, true, true);

            // A DimAffTot of zero marks a first setup. On later calls the faces, afference sizes,
            // status and parent registrations are left as they are.
            if (I.DimAffTot == 0)
            {
                // FindEdge locates the parent face that holds both node keys. Faces[i] pairs with
                // ParentElementKey[i] because e1 and e2 are already in parent order.
                I.Faces[0] = e1.FindEdge(I.NodeKeys);
                I.Faces[1] = e2.FindEdge(I.NodeKeys);
                I.DimAff[0] = GetFlexionalGdl();
                I.DimAff[1] = GetSlidingInplaneGdl();
                I.DimAff[2] = GetSlidingOutOfplaneGdl();
                I.DimAffTot = I.DimAff[0] + I.DimAff[1] + I.DimAff[2];
                // The afference list is sized to the sum of the flexural, in-plane and
                // out-of-plane dofs, and every slot starts null.
                I.Aff = Enumerable.Repeat<AfferenceMatrix>(null, I.DimAffTot).ToList();
                // Status is created and set to its initial state only after DimAff and Aff exist,
                // and before the parents receive the interface afference.
                I.Status = new InterfaceState(I, false);
                I.Status.SetInitial(I);
                e1.AssignInterfaceAfference(I.Key, I.Faces[0]);
                e2.AssignInterfaceAfference(I.Key, I.Faces[1]);
               
            }

        }


        /// <summary>
        /// Lifts a 2D mesh vertex into the interface plane as a Vector3 with z = 0; the double
        /// coordinates are cast to float.
        /// </summary>
        private Xna.Vector3 getVector3fromVertex(TriangleNet.Data.Vertex v)
        {
            Xna.Vector3 temp = new Xna.Vector3(
                (float)v.X,
                (float)v.Y,
                0f);
            return temp;
        }
        /// <summary>
        /// Creazione delle molle di interfaccia
        /// </summary>
        /// <param name="collections">il modello globale</param>
        /// <param name="I">l'interfaccia di continuità</param>
        /// <param name="e1">l'elemento padre 1</param>
        /// <param name="e2">l'elemento padre 2</param>
        /// <param name="polygon">il poligono che descrive l'area dell'interfaccia</param>
        /// <param name="law1">la legge costituva del materiale 1</param>
        /// <param name="law2">la legge costituiva del materiale 2</param>
        /// <param name="UseL_Trasv">true se voglio utilizzare l1 (lunghezza d'influenza trasversale), false altrimenti</param>
        /// <param name="UseL_Sliding">true se voglio utilizzare l2 (lunghezza d'influenza assiale), false altrimenti</param>
        public virtual void SetSpring(Collections collections, ref Interface I, Element e1, Element e2, Polygon polygon, SortedList<int, ConstitutiveLaw.ConstitutiveLawBase> law1, SortedList<int, ConstitutiveLaw.ConstitutiveLawBase> law2, int indFace1, int indFace2, bool UseL_Trasv = false, bool UseL_Sliding = false)

        {

            // Each parent's template is used only if one exists under its material key and it is a
            // MasonryMaterial. Otherwise the value is null, which sends that side to the
            // PropOrthotropyParameter branches below.
            MasonryMaterial material1 = collections.Templates.ContainsKey(e1.GetMaterialKey()) ? collections.Templates[e1.GetMaterialKey()] as MasonryMaterial : null;
            MasonryMaterial material2 = collections.Templates.ContainsKey(e2.GetMaterialKey()) ? collections.Templates[e2.GetMaterialKey()] as MasonryMaterial : null;

            #region ASSIGN LAWS FOR TRANSVERSAL SPRING-DIRECTION 1
            # region SETTING PARAMETERS FOR LAW1

            // Transverse law, side 1; any law key read here that is missing throws
            // KeyNotFoundException. For a Quad with flexural orthotropy, faces 0 and 2 replace
            // law1[0] with law1[1], so both keys then hold the same object. Faces 1, 3, 4, 5 and
            // any other index keep law1[0] unchanged.
            if (e1 is Quad && material1 != null && material1.FlexuralOrthotropyType)
            {
                switch (indFace1)
                {
                    case 0:
                        {
                            law1[0] = law1[1];
                            break;
                        }
                    case 1:
                        {
                            break;
                        }
                    case 2:
                        {
                            law1[0] = law1[1];
                            break;
                        }
                    case 3:
                        {
                            break;
                        }
                    case 4:
                        {
                            break;
                        }
                    case 5:
                        {
                            break;
                        }
                }
            }
            else
            {
                // Otherwise law1[0] is tuned in place from e1, the interface and law1[1]; no slot
                // is replaced.
                law1[0].PropOrthotropyParameter(e1, I, law1[1]);
            }


            #endregion

            #region SETTING PARAMETERS FOR LAW2
            // Follows the same rule as side 1, driven by e2, material2 and indFace2.
            if (e2 is Quad && material2 != null && material2.FlexuralOrthotropyType)
            {
                switch (indFace2)
                {
                    case 0:
                        {
                            law2[0] = law2[1];
                            break;
                        }
                    case 1:
                        {
                            break;
                        }
                    case 2:
                        {
                            law2[0] = law2[1];
                            break;
                        }
                    case 3:
                        {
                            break;
                        }
                    case 4:
                        {
                            break;
                        }
                    case 5:
                        {
                            break;

                        }
                }
            }
            else
            {
                law2[0].PropOrthotropyParameter(e2, I, law2[1]);
            }


            #endregion
            #endregion


            #region ASSIGN LAWS FOR SLIDING SPRING-DIRECTION 2
            #region SETTING PARAMETERS FOR LAW1-DIR2

            // Sliding law, side 1: with sliding orthotropy on a Quad, faces 0–3 tune law1[2]
            // against law1[3], and faces 4 and 5 replace it with law1[4]. Face indices outside 0–5
            // leave law1[2] untouched.
            if (e1 is Quad && material1 != null && material1.SlidingOrthotropyType)
            {
                switch (indFace1)
                {
                    case 0:
                        {
                            law1[2].PropOrthotropyParameter(e1, I, law1[3]);
                            break;
                        }

                    case 1:
                        {
                            law1[2].PropOrthotropyParameter(e1, I, law1[3]);
                            break;
                        }

                    case 2:
                        {
                            law1[2].PropOrthotropyParameter(e1, I, law1[3]);
                            break;
                        }

                    case 3:
                        {
                            law1[2].PropOrthotropyParameter(e1, I, law1[3]);
                            break;
                        }

                    case 4:
                        {
                            law1[2] = law1[4];
                            break;
                        }

                    case 5:
                        {
                            law1[2] = law1[4];
                            break;
                        }

                }
            }
            else
            {
                // Without sliding orthotropy, every face gets the same tuning as faces 0–3.
                law1[2].PropOrthotropyParameter(e1, I, law1[3]);
            }



            #endregion
            #region SETTING PARAMETERS FOR LAW2
            // Mirrors the side-1 sliding rule using e2, material2 and indFace2.
            if (e2 is Quad && material2 != null && material2.SlidingOrthotropyType)
            {
                switch (indFace2)
                {
                    case 0:
                        {
                            law2[2].PropOrthotropyParameter(e2, I, law2[3]);
                            break;
                        }

                    case 1:
                        {
                            law2[2].PropOrthotropyParameter(e2, I, law2[3]);
                            break;
                        }

                    case 2:
                        {
                            law2[2].PropOrthotropyParameter(e2, I, law2[3]);
                            break;
                        }

                    case 3:
                        {
                            law2[2].PropOrthotropyParameter(e2, I, law2[3]);
                            break;
                        }

                    case 4:
                        {
                            law2[2] = law2[4];
                            break;
                        }

                    case 5:
                        {
                            law2[2] = law2[4];
                            break;
                        }

                }
            }
            else
            {
                law2[2].PropOrthotropyParameter(e2, I, law2[3]);
            }
            #endregion
            #endregion

            #region ASSIGN LAWS FOR TOTATIONAL SLIDING SPRING-DIRECTION 3
            #region SETTING PARAMETERS FOR LAW1 TOE TENSILE

            // Out-of-plane law, side 1: the same pattern on keys 5, 6 and 7, selected by
            // SlidingOrthotropyType like the sliding block.
            if (e1 is Quad && material1 != null && material1.SlidingOrthotropyType)
            {
                switch (indFace1)
                {
                    case 0:
                        {
                            law1[5].PropOrthotropyParameter(e1, I, law1[6]);
                            break;
                        }

                    case 1:
                        {
                            law1[5].PropOrthotropyParameter(e1, I, law1[6]);
                            break;
                        }

                    case 2:
                        {
                            law1[5].PropOrthotropyParameter(e1, I, law1[6]);
                            break;
                        }

                    case 3:
                        {
                            law1[5].PropOrthotropyParameter(e1, I, law1[6]);
                            break;
                        }

                    case 4:
                        {
                            law1[5] = law1[7];
                            break;
                        }

                    case 5:
                        {
                            law1[5] = law1[7];
                            break;
                        }
                }
            }
            else
            {
                law1[5].PropOrthotropyParameter(e1, I, law1[6]);
            }



            #endregion
            #region SETTING PARAMETERS FOR LAW2 TORSIONAL
            // Mirrors the side-1 out-of-plane rule using e2, material2 and indFace2.
            if (e2 is Quad && material2 != null && material2.SlidingOrthotropyType)
            {
                switch (indFace2)
                {
                    case 0:
                        {
                            law2[5].PropOrthotropyParameter(e2, I, law2[6]);
                            break;
                        }

                    case 1:
                        {
                            law2[5].PropOrthotropyParameter(e2, I, law2[6]);
                            break;
                        }

                    case 2:
                        {
                            law2[5].PropOrthotropyParameter(e2, I, law2[6]);
                            break;
                        }

                    case 3:
                        {
                            law2[5].PropOrthotropyParameter(e2, I, law2[6]);
                            break;
                        }

                    case 4:
                        {
                            law2[5] = law2[7];
                            break;
                        }
                    case 5:
                        {
                            law2[5] = law2[7];
                            break;
                        }
                }
            }
            else
            {
                law2[5].PropOrthotropyParameter(e2, I, law2[6]);
            }
            #endregion
            #endregion

            #region CREAZIONE INTERFACCIA
            // Spring lists are sized by layout. Ngroup 1 keeps one merged spring per slot: Trasv_1
            // holds Ncol·Nrow, Slid holds 1 and SlidOutPlan holds 2, and Trasv_1 is rebuilt
            // whenever its count no longer matches. Other layouts keep each side apart, with Slid
            // holding 2 and SlidOutPlan holding 4; any list that already exists is reused as it
            // is.
            if (I.Ngroup == 1)
            {
                if (I.Trasv_1 == null || I.Trasv_1.Count() != (I.Ncol * I.Nrow))
                {
                    I.Trasv_1 = Enumerable.Repeat<Spring>(null, I.Ncol * I.Nrow).ToList();
                }

                if (I.Slid == null)
                {
                    I.Slid = Enumerable.Repeat<Spring>(null, 1).ToList();
                }

                if (I.SlidOutPlan == null)
                {
                    I.SlidOutPlan = Enumerable.Repeat<Spring>(null, 2).ToList();
                }
            }
            else
            {
                if (I.Trasv_2 == null)
                {
                    I.Trasv_2 = Enumerable.Repeat<Spring>(null, I.Ncol * I.Nrow).ToList();
                }
                if (I.Slid == null)
                {
                    I.Slid = Enumerable.Repeat<Spring>(null, 2).ToList();
                }

                if (I.SlidOutPlan == null)
                {
                    I.SlidOutPlan = Enumerable.Repeat<Spring>(null, 4).ToList();
                }
            }

            /*********************************************************************
                                MOLLE TRASVERSALI (DIRETTORIA 1)
            **********************************************************************/
            // la prova standard è di sola compressione, quindi non uso l2, uso l1
            Spring[] s1 = new Spring[2];
            // Each spring pair holds side 1 at index 0 and side 2 at index 1.
            Spring[] s2 = new Spring[2];
            Spring[] s3 = new Spring[2];
            Xna.Vector3[] v = new Xna.Vector3[4];
            float h = 0;

            // h is the Zg of whichever parent is a Restraint, checking e1 first; it stays 0 when
            // neither parent is one.
            if (e1 is Restraint)
            {
                h = e1.GetAs<Restraint>().Zg;
            }
            else if (e2 is Restraint)
            {
                h = e2.GetAs<Restraint>().Zg;
            }

            // index counts triangles and addresses Trasv_1 (and Trasv_2). The mesh must have no
            // more triangles than the list length, or the write throws
            // ArgumentOutOfRangeException.
            int index = 0;


            foreach (Triangle t in polygon.Mesh.Triangles)
            {
                s1[0] = SpringOperations.NewSpring(law1[0].Type);
                s1[1] = SpringOperations.NewSpring(law2[0].Type);
                // A triangle fills the four-slot vertex array with its third vertex repeated in
                // the last slot.
                v = new Xna.Vector3[4]{
                                    getVector3fromVertex(t.GetVertex(0)),
                                    getVector3fromVertex(t.GetVertex(1)),
                                    getVector3fromVertex(t.GetVertex(2)),
                                    getVector3fromVertex(t.GetVertex(2))
                                    };

                //in questo calcolo non uso le l ma assegno molla trasversali di uguale area. L'area delle molle trasversali è subito specificata 
                //in base alle afferneze
                SpringOperations.SetInterfaceTrasvSpring(e1, I, v, law1[0], s1[0], h, indFace1, UseL_Trasv);
                // Both sides use the same triangle and the same h, each with its own parent, law
                // and face index.
                SpringOperations.SetInterfaceTrasvSpring(e2, I, v, law2[0], s1[1], h, indFace2, UseL_Trasv);

                if (I.Ngroup == 1)
                {
                    // Masonry reinforcement on a rigid partner takes the spring shape from side 1
                    // alone, with s1[0] passed twice. K is then replaced by the series stiffness
                    // of both sides, and a non-positive K is logged but kept.
                    if (e1.TypeElem == ElementTypeEnum.MasonryReinforcement && (e2.TypeElem == ElementTypeEnum.Rigid || e2.TypeElem == ElementTypeEnum.RigidMasonry))
                    {
                        I.Trasv_1[index] = SpringOperations.CombinationSpring(s1[0], s1[0], IsRestrained(ref I));
                        I.Trasv_1[index].K = SpringOperations.GetStiffnessInSerie(s1[0].K, s1[1].K, IsRestrained(ref I));
                        if (I.Trasv_1[index].K <= 0)
                        {
                            Logger.Log("K=0 Interface " + I.Key.ToString(), DebugLevel.Severe);
                        }
                    }

                    else if (e1.TypeElem == ElementTypeEnum.LineReinforcement && e2.TypeElem != ElementTypeEnum.LineReinforcement)
                    {
                        // Line reinforcement against any other element type uses side 1's spring
                        // alone, as an independent clone.
                        I.Trasv_1[index] = ObjectCopier.Clone(s1[0]);
                    }
                    else if (e1.TypeElem == ElementTypeEnum.Wall_3nodes && s1[0].K > 0)
                    {
                        // A wall parent on side 1 uses its own spring only when its K is positive;
                        // otherwise it falls through to the general combination.
                        I.Trasv_1[index] = ObjectCopier.Clone(s1[0]);
                    }


                    else //caso interfaccia-interfaccia oppure interfaccia-catena
                    {
                        I.Trasv_1[index] = SpringOperations.CombinationSpring(s1[0], s1[1], IsRestrained(ref I));
                    }

                    // For hysteretic springs, Ur is set from law1[0] alone and copied, then from
                    // law2[0] alone and copied, and the two are merged. Tension takes the smaller
                    // non-zero value and compression the larger, each with the curve type of the
                    // law that supplied it. Example: Ur3[0] = 0.001 and Ur4[0] = 0.003 give Ur[0]
                    // = 0.001 with law1's tensile curve.
                    if (I.Trasv_1[index] as SpringHysteretic != null)
                    {
                        I.Trasv_1[index].SetUltimateDisplacement(law1[0], law1[0]); //setto le ultimate displacement delle due leggi prima della combinazione  
                        double[] Ur3 = new double[2];
                        // Copying into a separate array keeps Ur3 unchanged by the later call on
                        // the same spring.
                        Array.Copy(I.Trasv_1[index].GetUr(), Ur3, 2);
                        I.Trasv_1[index].SetUltimateDisplacement(law2[0], law2[0]); //setto le ultimate displacement delle due leggi prima della combinazione  
                        double[] Ur4 = new double[2];
                        Array.Copy(I.Trasv_1[index].GetUr(), Ur4, 2);

                        //determino le utlitme dislocazioni massime a trazione e compressione del composit
                        if (Ur3[0] < Ur4[0] && Ur3[0] != 0)
                        {
                            ((SpringHysteretic)I.Trasv_1[index]).Ur[0] = Ur3[0];
                            ((SpringHysteretic)I.Trasv_1[index]).TensileCurveType = ((ConstitutiveLaw.ConstitutiveLawHysteretic)law1[0]).TensileCurveType;
                        }
                        else if (Ur4[0] < Ur3[0] && Ur4[0] != 0)
                        {
                            ((SpringHysteretic)I.Trasv_1[index]).Ur[0] = Ur4[0];
                            ((SpringHysteretic)I.Trasv_1[index]).TensileCurveType = ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2[0]).TensileCurveType;
                        }

                        // Compression keeps the larger non-zero value. If a value is zero or the
                        // two are equal, neither branch runs and Ur keeps what the law2 call left.
                        if (Ur3[1] > Ur4[1] && Ur3[1] != 0)
                        {
                            ((SpringHysteretic)I.Trasv_1[index]).Ur[1] = Ur3[1];
                            ((SpringHysteretic)I.Trasv_1[index]).CompressiveCurveType = ((ConstitutiveLaw.ConstitutiveLawHysteretic)law1[0]).CompressiveCurveType;
                        }
                        else if (Ur4[1] > Ur3[1] && Ur4[1] != 0)
                        {
                            ((SpringHysteretic)I.Trasv_1[index]).Ur[1] = Ur4[1];
                            ((SpringHysteretic)I.Trasv_1[index]).CompressiveCurveType = ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2[0]).CompressiveCurveType;
                        }


                        ((SpringHysteretic)I.Trasv_1[index]).initialize();

                    }
                }
                else // molle con basso dettaglio locale e affina solo una deflessione delle interfacce
                {
                    // Separate layout: each side's spring is stored as its own clone, side 1 in
                    // Trasv_1 and side 2 in Trasv_2 at the same index.
                    I.Trasv_1[index] = ObjectCopier.Clone(s1[0]);
                    I.Trasv_2[index] = ObjectCopier.Clone(s1[1]);
                }

                index++;

            }

            /*********************************************************************
                                MOLLE SLIDING (DIRETTORIA 2)
            **********************************************************************/
            s2[0] = SpringOperations.NewSpring(law1[2].Type);                // molla in asse 2
            // Both sliding springs carry the full polygon area, unlike the out-of-plane springs
            // below.
            s2[1] = SpringOperations.NewSpring(law2[2].Type);
            s2[0].Area = polygon.Area;
            s2[1].Area = s2[0].Area;
            // Zero offsets and zero vectors are passed for both sides, and the torsional-model
            // flag is read again on every call.
            SpringOperations.SetInterfaceSlidSpring(e1, I.ReferenceSystem, 0, 0, Xna.Vector3.Zero,
                                                           Xna.Vector3.Zero, I, law1[2], s2[0], ModelOperations.CheckTorsionalModel(), indFace1, UseL_Sliding);
            SpringOperations.SetInterfaceSlidSpring(e2, I.ReferenceSystem, 0, 0, Xna.Vector3.Zero,
                                                              Xna.Vector3.Zero, I, law2[2], s2[1], ModelOperations.CheckTorsionalModel(), indFace2, UseL_Sliding);

            if (I.Ngroup == 1)
            {
                // Uses the same line-reinforcement rule as the transverse springs; otherwise both
                // sides are merged. Length and ultimate displacements are set after the choice, so
                // they apply to either result.
                if (e1.TypeElem == ElementTypeEnum.LineReinforcement && e2.TypeElem != ElementTypeEnum.LineReinforcement)
                {
                    I.Slid[0] = ObjectCopier.Clone(s2[0]);
                }
                else
                {
                    I.Slid[0] = SpringOperations.CombinationSpring(s2[0], s2[1], IsRestrained(ref I));
                }
                I.Slid[0].Length = I.Length;
                I.Slid[0].SetUltimateDisplacement(law1[2], law2[2]);
            }
            else
            {
                // The separate layout stores s2 directly rather than clones, so each Slid entry is
                // the very spring configured above.
                I.Slid[0] = s2[0];
                I.Slid[1] = s2[1];

            }

            /*********************************************************************
                        MOLLE ROTAZIONALI SLIDING-OUT-PLAN (DIRETTORIA 3)
            **********************************************************************/
            s3[0] = SpringOperations.NewSpring(law1[5].Type);                    // molla in asse 3
            s3[1] = SpringOperations.NewSpring(law2[5].Type);
            // The two out-of-plane sliding springs take their areas from GetAreaSpring, one per spring index.
            s3[0].Area = GetAreaSpring(0, ResponseTypeEnum.InterfaceSlidOutOfPlan); ;
            s3[1].Area = GetAreaSpring(1, ResponseTypeEnum.InterfaceSlidOutOfPlan);

            // The merged layout builds two out-of-plane springs from the same s3 pair: the pair is
            // configured and combined into SlidOutPlan[0], then configured again and combined into
            // SlidOutPlan[1].
            if (I.Ngroup == 1)
            {
                SpringOperations.SetInterfaceSlidSpring(e1, I.ReferenceSystem, 0, 0, Xna.Vector3.Zero,
                                                              Xna.Vector3.Zero, I, law1[5], s3[0], ModelOperations.CheckTorsionalModel(), indFace1, UseL_Sliding);
                SpringOperations.SetInterfaceSlidSpring(e2, I.ReferenceSystem, 0, 0, Xna.Vector3.Zero,
                                                              Xna.Vector3.Zero, I, law2[5], s3[1], ModelOperations.CheckTorsionalModel(), indFace2, UseL_Sliding);


                if (e1.TypeElem == ElementTypeEnum.LineReinforcement && e2.TypeElem != ElementTypeEnum.LineReinforcement)
                {
                    I.SlidOutPlan[0] = ObjectCopier.Clone(s3[0]);
                }
                else
                {
                    I.SlidOutPlan[0] = SpringOperations.CombinationSpring(s3[0], s3[1], IsRestrained(ref I));
                }

                 // molle con dettaglio
                SpringOperations.SetInterfaceSlidSpring(e1, I.ReferenceSystem, 0, 0, Xna.Vector3.Zero,
                                                              Xna.Vector3.Zero, I, law1[5], s3[0], ModelOperations.CheckTorsionalModel(), indFace1, UseL_Sliding);
                SpringOperations.SetInterfaceSlidSpring(e2, I.ReferenceSystem, 0, 0, Xna.Vector3.Zero,
                                                              Xna.Vector3.Zero, I, law2[5], s3[1], ModelOperations.CheckTorsionalModel(), indFace2, UseL_Sliding);


                if (e1.TypeElem == ElementTypeEnum.LineReinforcement && e2.TypeElem != ElementTypeEnum.LineReinforcement)
                {
                    I.SlidOutPlan[1] = ObjectCopier.Clone(s3[0]);
                }
                else
                {
                    I.SlidOutPlan[1] = SpringOperations.CombinationSpring(s3[0], s3[1], IsRestrained(ref I));
                }

                // Areas are copied back from s3 after combining, and each spring takes half the
                // interface length. Example: Length 3 gives 1.5 per spring.
                I.SlidOutPlan[0].Area = s3[0].Area;
                I.SlidOutPlan[1].Area = s3[1].Area;
                I.SlidOutPlan[0].Length = I.Length/2;
                I.SlidOutPlan[1].Length = I.Length / 2;
                I.SlidOutPlan[0].SetUltimateDisplacement(law1[5], law2[5]);
                I.SlidOutPlan[1].SetUltimateDisplacement(law1[5], law2[5]);


            }
            else
            {

                // The separate layout recreates s3, so the GetAreaSpring areas set above are not
                // carried over here. Side 1's spring fills slots 0 and 1 and side 2's fills slots
                // 2 and 3, each with half the polygon area. Example: a polygon area of 0.6 gives
                // 0.3 per slot.
                s3[0] = SpringOperations.NewSpring(law1[5].Type);                    // molla in asse 3
                s3[1] = SpringOperations.NewSpring(law2[5].Type);                    // molla in asse 3
                SpringOperations.SetInterfaceSlidSpring(e1, I.ReferenceSystem, 0, 0, Xna.Vector3.Zero,
                                                              Xna.Vector3.Zero, I, law1[5], s3[0], ModelOperations.CheckTorsionalModel(), indFace1, UseL_Sliding);
                // Clones keep slots 0 and 1 as independent objects, so setting their areas
                // separately cannot affect each other or s3.
                I.SlidOutPlan[0] = ObjectCopier.Clone(s3[0]);
                I.SlidOutPlan[1] = ObjectCopier.Clone(s3[0]);

                I.SlidOutPlan[0].Area = polygon.Area / 2;
                I.SlidOutPlan[1].Area = polygon.Area / 2;

                SpringOperations.SetInterfaceSlidSpring(e2, I.ReferenceSystem, 0, 0, Xna.Vector3.Zero,
                                                              Xna.Vector3.Zero, I, law2[5], s3[1], ModelOperations.CheckTorsionalModel(), indFace2, UseL_Sliding);
                // Side 2's configured spring is cloned into slots 2 and 3 the same way, after its
                // own SetInterfaceSlidSpring call.
                I.SlidOutPlan[2] = ObjectCopier.Clone(s3[1]);
                I.SlidOutPlan[3] = ObjectCopier.Clone(s3[1]);

                I.SlidOutPlan[2].Area = polygon.Area / 2;
                I.SlidOutPlan[3].Area = polygon.Area / 2;



            }
            #endregion

        }

        #endregion
    }
}
