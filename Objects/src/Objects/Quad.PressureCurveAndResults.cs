/*
 * Computes displaced positions of a four-node element's points from a stored state, and draws
 * results from them: edge patches between top and bottom vertex arrays, and a red line between the
 * two interfaces on opposite edges. A state's U vector supplies three translations (U[0..2]),
 * three rotations (U[3..5]) and, for corner points 2 and 3 only, a seventh term U[6] applied along
 * a direction built from the element's Length, Sin and Cos arrays and its local axes e1 and e2.
 * Interfaces, nodes and quads are all read from the shared collections returned by
 * Model.GetIstance(), so every lookup here depends on that model being loaded. The rest handles
 * nearby restraints, copying selected quads, snapping a ray to quad faces, summing results across
 * elements, and the column layout of Excel export tables.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using Model = ModelLibrary.Model;
using ModelManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary;
using Matematics = UtilityLibrary.Matematics;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;

namespace Objects
{    

    #region Class

    /// <summary>
    /// A four-node element
    /// </summary>
    public partial class Quad : ComputationalElement
    {

        #region Properties

        /// <summary>
        /// Funzione per il calcolo degli spostamenti
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 DisplacementsCurrent(Objects.ElementStates.QuadState Status, float ScaleFactor, Microsoft.Xna.Framework.Vector3 vectemp, int IndPoint, bool OnlyDispl = false)
        {
            // Reads U[0..5] unconditionally, so the state needs at least six entries, and a
            // seventh when IndPoint is 2 or 3.
            Quad q = this;
            var PointCurrent = new Microsoft.Xna.Framework.Vector3();
            Microsoft.Xna.Framework.Vector3 Displacement = new Microsoft.Xna.Framework.Vector3(Convert.ToSingle(Status.U[0]), Convert.ToSingle(Status.U[1]), Convert.ToSingle(Status.U[2]));
            Microsoft.Xna.Framework.Vector3 rotation = new Microsoft.Xna.Framework.Vector3(Convert.ToSingle(Status.U[3]), Convert.ToSingle(Status.U[4]), Convert.ToSingle(Status.U[5]));
            // Translation and rotation are both scaled before they are combined, so the whole
            // rigid-body part grows linearly with ScaleFactor.
            Displacement = Displacement * ScaleFactor;
            rotation = rotation * ScaleFactor;
            // With OnlyDispl true, PointCurrent starts at zero and the method returns the offset
            // alone instead of the displaced position.
            if (!OnlyDispl) PointCurrent = vectemp;           
            // Lever arm from q.G to the point; the rigid part is u + θ × r. For rotation
            // (0,0,0.01) and arm (1,0,0) the cross product is (0,0.01,0), which is added to the
            // translation.
            Microsoft.Xna.Framework.Vector3 normal = vectemp - q.G;
            PointCurrent = PointCurrent + (Displacement + Microsoft.Xna.Framework.Vector3.Cross(rotation, normal));
            // Only points 2 and 3 get the U[6] term; any other IndPoint returns just the
            // rigid-body result.
            if (IndPoint == 2)
            {
                // The vector multiplied by U[6] here is the one ShearDisplacementCompnent(2)
                // returns. Sin[2] is a divisor, so this branch needs it nonzero.
                PointCurrent.X = PointCurrent.X + ScaleFactor * Convert.ToSingle(Status.U[6] * (-Length[3] * Sin[3] / Sin[2] * (Sin[1] * ReferenceSystem.e1.X + Cos[1] * ReferenceSystem.e2.X)));
                PointCurrent.Y = PointCurrent.Y + ScaleFactor * Convert.ToSingle(Status.U[6] * (-Length[3] * Sin[3] / Sin[2] * (Sin[1] * ReferenceSystem.e1.Y + Cos[1] * ReferenceSystem.e2.Y)));
                PointCurrent.Z = PointCurrent.Z + ScaleFactor * Convert.ToSingle(Status.U[6] * (-Length[3] * Sin[3] / Sin[2] * (Sin[1] * ReferenceSystem.e1.Z + Cos[1] * ReferenceSystem.e2.Z)));
            }
            else if (IndPoint == 3)
            {
                // Same scaled contribution as ShearDisplacementCompnent(3): Length[3] along
                // -Sin[0]·e1 + Cos[0]·e2.
                PointCurrent.X = PointCurrent.X + ScaleFactor * Convert.ToSingle(Status.U[6] * (Length[3] * (-Sin[0] * ReferenceSystem.e1.X + Cos[0] * ReferenceSystem.e2.X)));
                PointCurrent.Y = PointCurrent.Y + ScaleFactor * Convert.ToSingle(Status.U[6] * (Length[3] * (-Sin[0] * ReferenceSystem.e1.Y + Cos[0] * ReferenceSystem.e2.Y)));
                PointCurrent.Z = PointCurrent.Z + ScaleFactor * Convert.ToSingle(Status.U[6] * (Length[3] * (-Sin[0] * ReferenceSystem.e1.Z + Cos[0] * ReferenceSystem.e2.Z)));
            }
            return PointCurrent;
        }

        /// <summary>
        /// Returns the direction by which one unit of U[6] moves point 2 or point 3, using the same
        /// formulas as DisplacementsCurrent. Any other index returns the zero vector.
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 ShearDisplacementCompnent(int IndPoint)
        {
            Quad q = this;
            var PointCurrent = new Microsoft.Xna.Framework.Vector3();

            if (IndPoint == 2)
            {
                PointCurrent.X = Convert.ToSingle(-Length[3] * Sin[3] / Sin[2] * (Sin[1] * ReferenceSystem.e1.X + Cos[1] * ReferenceSystem.e2.X));
                PointCurrent.Y = Convert.ToSingle(-Length[3] * Sin[3] / Sin[2] * (Sin[1] * ReferenceSystem.e1.Y + Cos[1] * ReferenceSystem.e2.Y));
                PointCurrent.Z = Convert.ToSingle(-Length[3] * Sin[3] / Sin[2] * (Sin[1] * ReferenceSystem.e1.Z + Cos[1] * ReferenceSystem.e2.Z));
            }
            else if (IndPoint == 3)
            {
                PointCurrent.X = Convert.ToSingle(Length[3] * (-Sin[0] * ReferenceSystem.e1.X + Cos[0] * ReferenceSystem.e2.X));
                PointCurrent.Y = Convert.ToSingle(Length[3] * (-Sin[0] * ReferenceSystem.e1.Y + Cos[0] * ReferenceSystem.e2.Y));
                PointCurrent.Z = Convert.ToSingle(Length[3] * (-Sin[0] * ReferenceSystem.e1.Z + Cos[0] * ReferenceSystem.e2.Z));
            }
            return PointCurrent;
        }

        #endregion       

        #region Drawing

        /// <summary>
        /// disegna un'interfaccia
        /// </summary>
        private void DrawDisplacementInterface(ref Vector3[] vectempTop, ref Vector3[] vectempBottom,
            int NodoKey1,int NodoKey2, Microsoft.Xna.Framework.Color color, float Alpha)
        {
            Quad q = this;
            // Corners run bottom-first, bottom-second, top-second, top-first, so the patch is the
            // side face spanned by the two node indices across the thickness.
            Microsoft.Xna.Framework.Vector3[] vectemp = new Microsoft.Xna.Framework.Vector3[4];
            vectemp[0] = vectempBottom[NodoKey1];
            vectemp[1] = vectempBottom[NodoKey2];
            vectemp[2] = vectempTop[NodoKey2];
            vectemp[3] = vectempTop[NodoKey1];
            Collections Collections = Model.GetIstance().Collections;
            // For each interface key attached at NodoKey1 that exists in the collections, the
            // parent that is not this quad is looked up. A hidden parent skips to the next
            // interface. When both parents match this quad, an intersection with the quad's VInt
            // face is computed into a local list.
            if (System.Linq.Enumerable.Count(q.Interfaces[NodoKey1]) > 0)
            {
                foreach (int keyInterfaccia in q.Interfaces[NodoKey1])
                {
                    if (Collections.Interfaces.ContainsKey(keyInterfaccia))
                    {
                        Interface interfaccia = Collections.Interfaces.Get(keyInterfaccia).GetAs<Interface>();
                        // Any exception thrown while handling one interface is swallowed, and the
                        // loop moves on to the next key.
                        try
                        {
                            Element ElementoAssociato;
                            if (interfaccia.ParentTypeElement1 != q.TypeElem || interfaccia.ParentElementKey1 != q.Key)
                            {
                                ElementoAssociato = Collections.TryGetElement(interfaccia.ParentElementKey1, interfaccia.ParentTypeElement1);
                                if (ElementoAssociato != null)
                                    if (!ElementoAssociato.Visible) continue;

                            }
                            else if (interfaccia.ParentTypeElement2 != q.TypeElem || interfaccia.ParentElementKey2 != q.Key)
                            {
                                ElementoAssociato = Collections.TryGetElement(interfaccia.ParentElementKey2, interfaccia.ParentTypeElement2);
                                if (ElementoAssociato != null)
                                    if (!ElementoAssociato.Visible) continue;

                            }
                            else
                            {
                                List<Vector3> vectempIntersection;
                                List<Vector3> vect1 = new List<Microsoft.Xna.Framework.Vector3>();

                                for (int i = 0; i < 4; i++) vect1.Add(q.VInt[NodoKey1, i]);

                                int piano1 = 3;
                                Matematics.Operations.FindIntersectionBetweenQuadrilaters(out vectempIntersection,
                                    interfaccia.VInt3D.ToList(), vect1, true);
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }
            // The second call passes the same four corners in reversed winding order (0,3,2,1).
            XNALibrary.Geometry.Patch.Draw(ref vectemp,color, Alpha);
            XNALibrary.Geometry.Patch.Draw(vectemp[0],vectemp[3], vectemp[2], vectemp[1], color, Alpha);
            vectemp = null;
        }

        /// <summary>
        /// Overload with a colour and a value per corner. Colours and values are picked in the same
        /// corner order as the positions, so each vertex keeps its own entries. The patch is then
        /// drawn twice, with the final flag true and then false.
        /// </summary>
        private static void DrawDisplacementInterface(ref Vector3[] vectempTop, ref Vector3[] vectempBottom,
           int NodoKey1, int NodoKey2, Microsoft.Xna.Framework.Color[] colorTop, Microsoft.Xna.Framework.Color[] colorBottom, 
           float[] ValueTop, float[] ValueBottom, float Alpha)
        {
            Microsoft.Xna.Framework.Vector3[] vectemp = new Microsoft.Xna.Framework.Vector3[4];
            vectemp[0] = vectempBottom[NodoKey1];
            vectemp[1] = vectempBottom[NodoKey2];
            vectemp[2] = vectempTop[NodoKey2];
            vectemp[3] = vectempTop[NodoKey1];

            Microsoft.Xna.Framework.Color[] color = new Microsoft.Xna.Framework.Color[] 
            { colorBottom[NodoKey1], colorBottom[NodoKey2], colorTop[NodoKey2], colorTop[NodoKey1] };

            float[] Value = new float[] 
            { ValueBottom[NodoKey1], ValueBottom[NodoKey2], ValueTop[NodoKey2], ValueTop[NodoKey1] };


            XNALibrary.Geometry.Patch.Draw(vectemp, color, Value, Alpha, true);
            XNALibrary.Geometry.Patch.Draw(vectemp, color, Value, Alpha, false); 
            color = null;
            Value = null;
        }

        /// <summary>
        /// Textured overload: same corner order as the other overloads, drawn once with the fixed
        /// arguments 1f and true.
        /// </summary>
        private static void DrawDisplacementInterface(ref Microsoft.Xna.Framework.Vector3[] vectempTop, ref Microsoft.Xna.Framework.Vector3[] vectempBottom,
           int NodoKey1, int NodoKey2, Microsoft.Xna.Framework.Graphics.Texture2D Texture)
        {
            Microsoft.Xna.Framework.Vector3[] vectemp = new Microsoft.Xna.Framework.Vector3[4];
            vectemp[0] = vectempBottom[NodoKey1];
            vectemp[1] = vectempBottom[NodoKey2];
            vectemp[2] = vectempTop[NodoKey2];
            vectemp[3] = vectempTop[NodoKey1];
            XNALibrary.Geometry.Patch.Draw(vectemp[0], vectemp[1], vectemp[2], vectemp[3], Texture, 1f, true);
            vectemp = null;
        }
        /// <summary>
        /// Edge idEdge runs from node idEdge to node idEdge+1; edge 3 wraps back to node 0. The
        /// interface counts as on the edge when both of its first two nodes lie in the plane
        /// through that edge.
        /// </summary>
        private bool IsInterfaceInThisEdge(Interface i, int idEdge)
        {
            Quad q = this;

            ModelLibrary.Collections c = Model.GetIstance().Collections;
            Microsoft.Xna.Framework.Vector3 p1, p2;
            if (idEdge == 3)
            {
                p1 = c.Nodes.Get(q.NodeKeys[idEdge]).GetAs<Node>().Point;
                p2 = c.Nodes.Get(q.NodeKeys[0]).GetAs<Node>().Point;
            }
            else
            {
                p1 = c.Nodes.Get(q.NodeKeys[idEdge]).GetAs<Node>().Point;
                p2 = c.Nodes.Get(q.NodeKeys[idEdge + 1]).GetAs<Node>().Point;
            }

            // Offsetting the start node by the edge normal gives a third point off the edge line.
            // The plane therefore contains both the edge and its normal, provided the normal is
            // not parallel to the edge.
            Microsoft.Xna.Framework.Vector3 p3 = p1 + q.Normal[idEdge];
            Microsoft.Xna.Framework.Vector4 v = Matematics.Operations.GetPlane(p1, p2, p3);
            Microsoft.Xna.Framework.Vector3 p, p_;
            p = c.Nodes.Get(i.NodeKeys[0]).GetAs<Node>().Point;
            p_ = c.Nodes.Get(i.NodeKeys[1]).GetAs<Node>().Point;


            // Both interface nodes must pass the test; the tolerance argument -1f is passed
            // through unchanged.
            return Matematics.Operations.IsPointInPlane(v, p, -1f) && Matematics.Operations.IsPointInPlane(v, p_, -1f);
            
        }

        /// <summary>
        /// Checks three pairs of interface lists independently: 1 with 3, 2 with 4, and 5 with 6. A
        /// pair is drawn only when each list holds exactly one interface, so empty or
        /// multi-interface lists draw nothing, and up to three lines can result.
        /// </summary>
        public void DrawCurvaPressioni(float ScaleFactor, Objects.Object.GroupObjects group)
        {
            Quad q = this;
            Collections Collections = Model.GetIstance().Collections;
            Objects.Interface i1;
            Objects.Interface i2;

            if (q.Interfaces1.Count == 1 && q.Interfaces3.Count == 1)
            {
                i1 = Collections.Interfaces.Get(q.Interfaces1.First());
                i2 = Collections.Interfaces.Get(q.Interfaces3.First());
                int otherKey1;
                UtilityLibrary.Tipi.ElementTypeEnum otherType1;
                int otherKey2;
                UtilityLibrary.Tipi.ElementTypeEnum otherType2;
                // GetOppositeElement yields the key and type of the element on the far side of
                // each interface from this quad.
                i1.GetOppositeElement(this, out otherKey1, out otherType1);
                i2.GetOppositeElement(this, out otherKey2, out otherType2);

                // A line is drawn only when both neighbouring elements appear in the group's
                // ElementKeys, matched on key and type together.
                if (group.ElementKeys.FirstOrDefault(e => e.Key == otherKey1 && e.Value== otherType1)!= null &&
                    group.ElementKeys.FirstOrDefault(e => e.Key == otherKey2 && e.Value == otherType2) != null)
                    q.DrawThisCurvaPressioni(i1, i2, ScaleFactor);
                    
            }


            if (q.Interfaces2.Count == 1 && q.Interfaces4.Count == 1)
            {
                i1 = Collections.Interfaces.Get(q.Interfaces2.First());
                i2 = Collections.Interfaces.Get(q.Interfaces4.First());
                
                int otherKey1;
                UtilityLibrary.Tipi.ElementTypeEnum otherType1;
                int otherKey2;
                UtilityLibrary.Tipi.ElementTypeEnum otherType2;
                i1.GetOppositeElement(this, out otherKey1, out otherType1);
                i2.GetOppositeElement(this, out otherKey2, out otherType2);

                if (group.ElementKeys.FirstOrDefault(e => e.Key == otherKey1 && e.Value == otherType1) != null &&
                    group.ElementKeys.FirstOrDefault(e => e.Key == otherKey2 && e.Value == otherType2) != null)
                    q.DrawThisCurvaPressioni(i1, i2, ScaleFactor);
            }

            if (q.Interfaces5.Count == 1 && q.Interfaces6.Count == 1)
            {
                i1 = Collections.Interfaces.Get(q.Interfaces5.First());
                i2 = Collections.Interfaces.Get(q.Interfaces6.First());

                int otherKey1;
                UtilityLibrary.Tipi.ElementTypeEnum otherType1;
                int otherKey2;
                UtilityLibrary.Tipi.ElementTypeEnum otherType2;
                i1.GetOppositeElement(this, out otherKey1, out otherType1);
                i2.GetOppositeElement(this, out otherKey2, out otherType2);

                if (group.ElementKeys.FirstOrDefault(e => e.Key == otherKey1 && e.Value == otherType1) != null &&
                    group.ElementKeys.FirstOrDefault(e => e.Key == otherKey2 && e.Value == otherType2) != null)
                    q.DrawThisCurvaPressioni(i1, i2, ScaleFactor);
            }
        }

        #region functions

        /// <summary>
        /// Scans every interface in the model, keeps those with this quad (type Quad and this key)
        /// as either parent, then keeps those whose nodes lie on the plane of edge e. The cost
        /// grows with the total interface count.
        /// </summary>
        public List<Interface> GetInterfacesOnEdge(int e)
        {
            Quad q = this;
            return ModelLibrary.Model.GetIstance().Collections.Interfaces.Collection.Values.Cast<Interface>()
                .Where(i => (i.ParentTypeElement1 == ElementTypeEnum.Quad && i.ParentElementKey1 == q.Key ||
                i.ParentTypeElement2 == ElementTypeEnum.Quad && i.ParentElementKey2 == q.Key)).
                Where(i => q.IsInterfaceInThisEdge(i, e)).ToList();
        }

        /// <summary>
        /// Uses the same parent filter as GetInterfacesOnEdge but applies no edge test, so it
        /// counts interfaces on all edges together.
        /// </summary>
        public int GetNumOfInterfaces()
        {
            Quad q = this;
            return ModelLibrary.Model.GetIstance().Collections.Interfaces.Collection.Values.Cast<Interface>()
                .Where(i => (i.ParentTypeElement1 == ElementTypeEnum.Quad && i.ParentElementKey1 == q.Key ||
                i.ParentTypeElement2 == ElementTypeEnum.Quad && i.ParentElementKey2 == q.Key)).Count();
                
        }

        private void DrawThisCurvaPressioni(Objects.Interface i1, Objects.Interface i2, float ScaleFactor)
        {
            Quad q = this;
            // Each endpoint starts from the interface midpoint in local coordinates, shifted along
            // local x by M3/R2 and along local z by M1/R2. For Length 2, M3 0.5 and R2 10, local x
            // is 1 + 0.05 = 1.05. R2 must be nonzero.
            Microsoft.Xna.Framework.Vector3 p1, p2;
            // inizio calcolo forze
            float M2 = i1.M3 / i1.R2;
            float V3 = i1.M1 / i1.R2;
            Microsoft.Xna.Framework.Vector3 v1, v2, v3, v4, r1, r2;
            i1.GetDisplacementVectors(out v1, out v2, out v3, out v4, out r1, out r2);
            p1 = new Microsoft.Xna.Framework.Vector3(Convert.ToSingle(i1.Length) / 2 + M2, 0, V3);
            // The displacement used depends on which side of the interface this quad is on. As
            // parent 1 it adds v1 + v3 × p; otherwise v4 + r2 × p. Either way the term is scaled
            // by ModelDrawer.ScaleFactorResponse.
            if (i1.ParentElementKey1 ==q.Key)
            {
                p1 = p1 + ModelManagement.ModelDrawer.ScaleFactorResponse * (v1 + Microsoft.Xna.Framework.Vector3.Cross(v3, p1));
            }
            else
            {
                p1 = p1 + ModelManagement.ModelDrawer.ScaleFactorResponse * (v4 + Microsoft.Xna.Framework.Vector3.Cross(r2, p1));
            }
            // The displacement is applied in the interface's local frame, and only the final point
            // is converted to global coordinates.
            p1 = i1.ReferenceSystem.GetVector3InGlobalReferenceSystem(p1);

            // The second interface's endpoint follows the same steps as the first.
            M2 = i2.M3 / i2.R2;
            V3 = i2.M1 / i2.R2;
            i2.GetDisplacementVectors(out v1, out v2, out v3, out v4, out r1, out r2);
            p2 = new Microsoft.Xna.Framework.Vector3(Convert.ToSingle(i2.Length) / 2 + M2, 0, V3);
            if (i2.ParentElementKey1 == q.Key)
            {
                p2 = p2 + ModelManagement.ModelDrawer.ScaleFactorResponse * (v1 + Microsoft.Xna.Framework.Vector3.Cross(v3, p2));
            }
            else
            {
                p2 = p2 + ModelManagement.ModelDrawer.ScaleFactorResponse * (v4 + Microsoft.Xna.Framework.Vector3.Cross(r2, p2));
            }
            p2 = i2.ReferenceSystem.GetVector3InGlobalReferenceSystem(p2);
            // fine calcolo forze
            float Thickness = ModelManagement.ModelDrawer.ThicknessBold() * 2;

            // Same thickness at both ends, so a constant-width red segment joins the two points.
            XNALibrary.Geometry.Cone.Draw(p1, p2, Thickness, Thickness, Microsoft.Xna.Framework.Color.Red,6, 1f);
        }
        #endregion

        #endregion        

        #region Other Functions

        public static void FindNearRestraint(int key)
        {
            // A key with no matching quad does nothing.
            Collections Collez = Model.GetIstance().Collections;
            if (Collez.Quads.Collection.ContainsKey(key))
                Collez.Quads.Get(key).GetAs<Quad>().FindNearRestraint();
        }

        /// <summary>
        /// Checks each of the four sides, 3-0 included, against line and surface restraints, as
        /// Fiber and Slab do. A side is the rectangle through the thickness: each edge node offset
        /// by half its own thickness along its own normal, ordered bottom-start, bottom-end,
        /// top-end, top-start.
        /// </summary>
        public void FindNearRestraint()
        {
            Collections Collez = Model.GetIstance().Collections;
            for (int i = 0; i < 4; i++)
            {
                // The index wraps so that the last side joins node 3 to node 0. For i = 3, j = 0.
                int j = (i + 1) == 4 ? 0 : i + 1;
                Vector3 pi = Collez.Nodes.Get(NodeKeys[i]).GetAs<Node>().Point;
                Vector3 pj = Collez.Nodes.Get(NodeKeys[j]).GetAs<Node>().Point;
                // Each end is offset by its own thickness and normal, so a side can taper. With
                // Thickness[i] = 0.2, the bottom-start corner is pi - 0.1·Normal[i].
                List<Vector3> lateral = new List<Vector3>()
                {
                    pi - 0.5f * Thickness[i] * Normal[i],
                    pj - 0.5f * Thickness[j] * Normal[j],
                    pj + 0.5f * Thickness[j] * Normal[j],
                    pi + 0.5f * Thickness[i] * Normal[i]
                };
                // Line restraints and then surface restraints are checked against the same side
                // rectangle, once for each of the four sides.
                ModelManagement.GeometryElementsOperations.GeometryLineRestraintOperations.FindNearRestraint(Collez, lateral);
                ModelManagement.GeometryElementsOperations.SurfaceRestraintOperations.FindNearRestraint(Collez, lateral);
            }
        }

        /// <summary>
        /// Copies the directly selected quads, shifted by dx, onto translated nodes. It returns
        /// true as soon as one copy fails to be added, and any quads after it are then not copied.
        /// </summary>
        internal static bool DoCopy(Microsoft.Xna.Framework.Vector3 dx)
        {
            // Works only on the directly selected quads. Each copy loses its selection, name and
            // parent link, and its reference-system origin moves by dx.
            ModelLibrary.Collections Collections = ModelLibrary.Model.GetIstance().Collections;
            Quad q;
            Node nod;
            int A;
            foreach (Quad quad in ModelManagement.ModelSelector.CollectionsDirectSelected.Quads.Collection.Values)
            {
                q = quad.Clone<Quad>();
                q.Selected = false;
                q.Name = null;
                q.ReferenceSystem.Origin = q.ReferenceSystem.Origin + dx;
                q.ParentKey = -1;
                q.ParentTypeElement = UtilityLibrary.Tipi.ElementTypeEnum.None;
                A = -1;
                // A tracks the position in NodeKeys, so the copy's i-th node key becomes the key
                // returned for the translated i-th original node.
                foreach (int key in quad.NodeKeys)
                {
                    A = A + 1;
                    nod = Collections.Nodes.Get(key).GetAs<Node>();
                    nod = ModelManagement.GeometryElementsOperations.NodeOperations.TranslateNode(ref Collections, nod, dx);
                    q.NodeKeys[A] = nod.Key;
                }
                // A true result from AddInCollection ends the whole copy at once with true;
                // reaching the end returns false.
                if (q.AddInCollection(true))
                    return true;
            }
            return false;
        }

        internal static bool FindSnap(ref List<Objects.Others.SnapPoint> found, UtilityLibrary.Tipi.ViewDirectionEnum ViewDirection, UtilityLibrary.Tipi.ViewTypeEnum ViewType,
            Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane, bool IsComputational)
        {
            // Returns false immediately when quads are hidden in the drawer settings. Otherwise it
            // stops at the first quad that reports a snap.
            var Collections = Model.GetIstance().Collections;

            if (!ModelManagement.ModelDrawer.QuadSettings.IsVisible)
                return false;

            foreach (Quad q in Collections.Quads.Collection.Values)
            {
                // Outside computational mode, quads that have a parent element are skipped; in
                // computational mode every quad is tried.
                if (!IsComputational && q.ParentTypeElement != ElementTypeEnum.None)
                    continue;
                if (q.FindSnap(ref found, ViewDirection, ViewType, ray, toll, PointIsInTopPlane, PointIsInBottomPlane))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A quad that is not visible never snaps. In extruded view it tries the face from vertices
        /// (0,1,2,3), then the face from (3,2,1,0), then the four edges joining them. Otherwise
        /// only the first face is tried.
        /// </summary>
        private bool FindSnap(ref List<Objects.Others.SnapPoint> found, UtilityLibrary.Tipi.ViewDirectionEnum ViewDirection, UtilityLibrary.Tipi.ViewTypeEnum ViewType,
            Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            Quad q = this;
            if (!q.IsVisible())
                return false;
            if (ModelManagement.ModelDrawer.QuadSettings.IsExtruded)
            {
                Vector3[] vect = q.GetPatchVertices(0, 1, 2, 3, false);
                if (ModelManagement.ModelSnapOperations.FindSnap(ref found, vect, ray, toll, PointIsInTopPlane,
                    PointIsInBottomPlane, true, true))
                {
                    vect = null;
                    return true;
                }
                Vector3[] vectBottom = q.GetPatchVertices(3, 2, 1, 0, false);
                if (ModelManagement.ModelSnapOperations.FindSnap(ref found, vectBottom, ray, toll, PointIsInTopPlane,
                    PointIsInBottomPlane, true, true))
                {
                    vect = null;
                    vectBottom = null;
                    return true;
                }
                vect = new Vector3[2];
                // Vertex i of the first array pairs with vertex 3-i of the reversed one; for i = 0
                // that is first[0] with second[3]. Both arrays are rebuilt on every pass.
                for (int i = 0; i < 4; i++)
                {
                    vect[0] = q.GetPatchVertices(0, 1, 2, 3, false)[i];
                    vect[1] = q.GetPatchVertices(3, 2, 1, 0, false)[3 - i];
                    if (ModelManagement.ModelSnapOperations.FindSnap(ref found, vect, ray, toll, PointIsInTopPlane,
                        PointIsInBottomPlane, true, true))
                    {
                        vect = null;
                        vectBottom = null;
                        return true;
                    }
                }
                vect = null;
                vectBottom = null;
                return false;
            }

            Vector3[] vect2 = q.GetPatchVertices(0, 1, 2, 3, false);
            bool b = ModelManagement.ModelSnapOperations.FindSnap(ref found, vect2, ray, toll, PointIsInTopPlane,
                PointIsInBottomPlane, true, true);
            vect2 = null;
            return b;

        }

        #endregion

        #region Results

        /// <summary>
        /// Collects interfaces whose node keys match either of each element's first two node keys
        /// at the index pairs tested, then delegates the force summation to Interface.GetForces.
        /// </summary>
        internal static void GetForces(System.Collections.Generic.List<Element> elements, Objects.Analyses.Analysis an, 
            int AnalysisKey, int Combination, int TotalSteps, System.Nullable<Microsoft.Xna.Framework.Vector3> G, 
            double[] coeff, out double[] values)
        {
            Collections c = Model.GetIstance().Collections;
            var ints = new System.Collections.Generic.List<Element>();
            for (int i = 0; i < elements.Count(); i++)
            {
                var q = elements[i];
                // AsParallel without ordering does not keep the collection order. An interface
                // that matches several elements is added once for each of them.
                foreach(Interface inte in c.Interfaces.Collection.Values.AsParallel().Where(er=> 
                er.NodeKeys[0] == q.GetNodeKeysList()[0] || er.NodeKeys[0] == q.GetNodeKeysList()[1]
                || er.NodeKeys[1] == q.GetNodeKeysList()[0] || er.NodeKeys[2] == q.GetNodeKeysList()[1]))
                {
                    ints.Add(inte);
                }
            }

            Interface.GetForces(c, ints, an, AnalysisKey, Combination, TotalSteps, G, coeff, out values);

        }

        /// <summary>
        /// Sums displacements state by state across the elements. The result has as many entries as
        /// the first element has states, so later elements must have no more states than that. An
        /// empty list leaves values null, and every element must be a Quad.
        /// </summary>
        internal static void GetDisplacements(System.Collections.Generic.List<Element> elements, int AnalysisKey, int Combination, int TotalSteps, double[] coeff, out double[] values)
        {
                Collections c = Model.GetIstance().Collections;
                values = null;
                var sumcoeffs = coeff.Sum();

                // Any coefficients that sum to zero, such as (1,-1,0) or all zeros, select the
                // magnitude branch. For U = (3,4,0) that branch adds 5. With coeff (1,0,0) the
                // other branch adds 3.
                bool allCoeffZero = sumcoeffs == 0;
                for (int i = 0; i < elements.Count(); i++)
                {
                    var q = elements[i] as Quad;
                    var disps = DBManagement.DatabaseManager.database.GetByCombinationKey<Objects.ElementStates.QuadState>(
                        DBManagement.DatabaseBase.Tables.QuadStates, AnalysisKey, Combination, q.Key).ToList();

                    if (values == null)
                        values = new double[disps.Count()];

                    for (int j = 0; j < disps.Count(); j++)
                    {
                    if (allCoeffZero)
                    {
                        // Only the translation part U[0..2] is used; rotations do not contribute.
                        values[j] += System.Math.Sqrt(disps[j].U[0] * disps[j].U[0] + disps[j].U[1] * disps[j].U[1] + disps[j].U[2] * disps[j].U[2]);
                    }
                    else
                    {
                        values[j] += disps[j].U[0] * coeff[0] + disps[j].U[1] * coeff[1] + disps[j].U[2] * coeff[2];
                    }
                }
                }

        }

        public Microsoft.Xna.Framework.Vector3[] GetNodeDisplacement()
        {
            Quad q = this;
            Collections Collections = Model.GetIstance().Collections;
            Microsoft.Xna.Framework.Vector3[] v = new Microsoft.Xna.Framework.Vector3[4];
            for (int i = 0; i < 4; i++)
            {
                // Collects the current positions of the four nodes in NodeKeys order, then passes
                // them with 1 and true to the array overload of DisplacementsCurrent.
                v[i] = Collections.Nodes.Get(q.NodeKeys[i]).GetAs<Node>().Point;
            }
            v = DisplacementsCurrent(1, v, true);
            return v;
        }

        #endregion

        #region excel

        /// <summary>
        /// Fourteen columns, all typed Float, including Id and Material. The dimension list and
        /// value list below must keep the same order and length.
        /// </summary>
        public static List<ExcelLibrary.Excel.ExcelHeader> GetExcelHeadersQuadInput1()
        {
            List<ExcelLibrary.Excel.ExcelHeader> headers = new List<ExcelLibrary.Excel.ExcelHeader>()
            {
                new ExcelLibrary.Excel.ExcelHeader("Id",UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float), 
                new ExcelLibrary.Excel.ExcelHeader("Node1", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Node2", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Node3", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Node4", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Material", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Thick1", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Thick2", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Thick3", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Thick4", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Norm1", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Norm2", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Norm3", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Norm4",UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float)};

            return headers;
        }

        public static System.Collections.Generic.List<object> GetExcelHeadersDimensionQuadInput1()
        {
            // Units line up with the headers by position: six unitless columns, four thicknesses
            // in cm, then four unitless normal columns.
            System.Collections.Generic.List<object> headersD = new System.Collections.Generic.List<object>()
            {
                UtilityLibrary.DefaultValues.Unitless,
                UtilityLibrary.DefaultValues.Unitless,
                UtilityLibrary.DefaultValues.Unitless,
                UtilityLibrary.DefaultValues.Unitless,
                UtilityLibrary.DefaultValues.Unitless, 
                UtilityLibrary.DefaultValues.Unitless,
                "cm","cm","cm","cm", // thickness
                UtilityLibrary.DefaultValues.Unitless,
                UtilityLibrary.DefaultValues.Unitless,
                UtilityLibrary.DefaultValues.Unitless,
                UtilityLibrary.DefaultValues.Unitless};
            return headersD;
        }

        public static System.Collections.Generic.List<object> GetExcelValuesQuadInput1(Collections Collections, Quad q)
        {
            // Fills the same fourteen columns. Node keys are written as strings, and the material
            // is written as the name of the template at MaterialKey.
            System.Collections.Generic.List<object> values = new System.Collections.Generic.List<object>()
            {
                q.Name,
                q.NodeKey1.ToString(),
                q.NodeKey2.ToString(),
                q.NodeKey3.ToString(),
                q.NodeKey4.ToString(),
                Collections.Templates[q.MaterialKey].Name,

                q.Thickness1,
                q.Thickness2,
                q.Thickness3,
                q.Thickness4,

                q.Normal[0],
                q.Normal[1],
                q.Normal[2],
                q.Normal[3]};

            return values;
        }

        /// <summary>
        /// Eight columns: analysis, quad, then three translations and three rotations, matching the
        /// layout U[0..5] uses in DisplacementsCurrent.
        /// </summary>
        public static System.Collections.Generic.List<ExcelLibrary.Excel.ExcelHeader> GetExcelHeadersGDispl()
        {
            return new System.Collections.Generic.List<ExcelLibrary.Excel.ExcelHeader>()
            {
                new ExcelLibrary.Excel.ExcelHeader("Analysis",UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float ),
                new ExcelLibrary.Excel.ExcelHeader("Quad", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float ),
                new ExcelLibrary.Excel.ExcelHeader("Ux", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Uy", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Uz", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Rx", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Ry", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Rz", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float)};
        }

        #endregion        
    }

    #endregion

}
