/*
 * Static operations on interface elements that join two parent elements: picking with a ray,
 * drawing the interface patch and its spring response, building the afference rows that tie
 * interface degrees of freedom to the parents' global ones, assembling stiffness blocks, and
 * turning spring forces into load vectors for a linear system. Picking first filters by visibility
 * and then intersects the ray with a top and a bottom quad shifted by the displacements in
 * I.Status.U. DownLoadSpring, UpdateUElem and UpdateLoadVector map local rows to global equations
 * through I.Aff, reading its gdl numbers as 1-based, so ComputeAff has to have rebuilt I.Aff
 * first. ComputeK refreshes I.Status.K, Kslid and KslidOutPlan through the private builders and
 * hands back the change in the chosen block. Spring cells are placed by mapping intrinsic
 * coordinates in [-1, 1] bilinearly onto the interface's four 2D corners VInt2D.
 */
using MatrixManager;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using XNALibrary.Geometry;
using XNALibrary.UIDeviceControl;

namespace ModelManagement.ComputationalElementsOperations
{
    /// <summary>
    /// Keeps no state of its own; every method reads or writes the Objects.Interface passed in and,
    /// for picking and drawing, the shared ModelDrawer settings.
    /// </summary>
    public static class InterfacePoligonalOperations
    {
        #region Methods

        /// <summary>
        /// Picks the interface nearest along the ray among the visible ones, returning it and its
        /// hit distance through the out parameters; both stay null and the result is false when
        /// nothing is hit.
        /// </summary>
        public static bool CatchNearRayIntersected(Collections Collections, Camera _camera, Ray ray, out Objects.Interface I, out float? Distance)
        {
            var result = false;
            I = null;
            Distance = null;

            //If panel settings are not visible, it is not selected
            if (!ModelDrawer.InterfaceSettings.IsVisible)
            {
                // With the global interface layer hidden no interface can be picked, so the scan
                // of the collection is skipped altogether.
                return result;
            }

            // Ray is a struct, so only this local copy is normalized; every interface is then
            // tested against the same unit-length direction.
            ray.Direction.Normalize();

            float? myDistance = null;
            float? distance = null;
            // keyNear is read only when at least one hit set result, so its starting value never
            // selects an interface.
            var keyNear = 0;
            foreach (Objects.Interface current in Collections.Interfaces.Collection.Values)
            {
                // Visibility is tested first, so the displacement and intersection work in
                // IsRayIntersect runs only for interfaces that could be drawn.
                if (IsVisible(Collections, _camera, current) && IsRayIntersect(Collections, current, ray, out distance))
                {
                    result = true;
                    // if the panel has been looked at and is closest than the old one, the ray intersects this panel
                    if (myDistance != null && distance >= myDistance)
                    {
                        continue;
                    }

                    myDistance = distance;
                    keyNear = current.Key;
                }
            }

            if (result)
            {
                // The winner is fetched again by its key from the collection instead of keeping
                // the loop variable.
                I = Collections.Interfaces.Get(keyNear).GetAs<Objects.Interface>();
                Distance = myDistance;
            }

            return result;
        }

        /// <summary>
        /// Decides whether an interface counts as shown: the global interface setting and the
        /// interface's own flag must both be on, and in non-3D views its nodes must mostly lie
        /// between the bottom and top drawing planes.
        /// </summary>
        public static bool IsVisible(Collections Collections, Camera Camera, Objects.Interface I)
        {
            var result = ModelDrawer.InterfaceSettings.IsVisible && I.Visible;

            if (result)
            {
                var nNodi = I.NodeKeys.Length;

                // If the panels are seen in planar View, one is selected when it is between the top DrawPlane and the bottom DrawPlane; 
                // not if two nodes are between them and the third is out of it 
                if (Camera.ViewDirection == ViewDirectionEnum.Planar)
                {
                    var all = true;
                    var count = 0;
                    for (var i = 0; i < nNodi; i++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[I.NodeKeys[i]].Point, false, false))
                        {
                            all = all;
                        }
                        else
                        {
                            all &= false;
                            count++;
                        }
                    }

                    // Only the number of nodes outside the band matters: with four nodes, one
                    // outside keeps the interface visible, two or more hide it.
                    if (!all && count > 1)
                    {
                        result = false;
                    }
                }

                // If the panels are seen in a 2D view
                else if (!ViewDirectionManager.Is3Dview(Camera.ViewDirection))
                {
                    var all = true;
                    var count = 0;
                    for (var i = 0; i < nNodi; i++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[I.NodeKeys[i]].Point, false, false))
                        {
                            all = all;
                        }
                        else
                        {
                            all &= false;
                            count++;
                        }
                    }

                    if (!all && count > 1)
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Looks up interfaces by name for selection; for any other element type the result is
        /// null, so callers must handle that case.
        /// </summary>
        internal static IEnumerable<object> FindElementSelectableByName(Dictionary<int, Objects.Element> myColl, ElementTypeEnum TypeElem, string name)
        {
            if (TypeElem == ElementTypeEnum.Interface)
            {
                // A name such as "X_12_7" splits into three parts; the first part is ignored and
                // the other two are compared with the two parent element keys as text.
                var nameSplitted = name.Split('_');
                if (nameSplitted.Length == 3)
                {
                    // Parents are matched in either order, so "X_12_7" finds interfaces with
                    // parents (12, 7) or (7, 12); every value in myColl must be an
                    // Objects.Interface or enumerating the query throws InvalidCastException, and
                    // the parallel query gives no fixed order.
                    return myColl.Values.Cast<Objects.Interface>().Where(x => x.ParentElementKey1.ToString().Equals(nameSplitted[1]) && x.ParentElementKey2.ToString().Equals(nameSplitted[2]) ||
                                                                              x.ParentElementKey2.ToString().Equals(nameSplitted[1]) && x.ParentElementKey1.ToString().Equals(nameSplitted[2])).Select(x => (object)x).AsParallel();
                }
                // Names that do not split into exactly three parts fall back to the lookup by
                // element key.
                return ModelOperations.FindElementSelectableByElementKey(myColl.Values, name);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Tests the ray against the deformed bottom and top faces of the interface and returns
        /// true when either is hit, with the distance combined through
        /// ModelOperations.CheckDistance.
        /// </summary>
        private static bool IsRayIntersect(Collections Collections, Objects.Interface I, Ray ray, out float? Distance)
        {
            // Interface comes loaded with VInt3D defined and GlobalReferenceSystem.
            var result = false;
            Distance = null;
            float? myDistance = null;

            Vector3 Ui_top, Uj_top, omega_top, Ui_bot, Uj_bot, omega_bot;
            // U holds twelve entries; each face gets a translation and a rotation, the rotation's
            // Y and Z parts being differences of two U entries over the length, e.g. U[2] = 0.3,
            // U[3] = 0.1 and Length = 2 give omega_top.Z = 0.1.
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
            {
                Ui_top = new Vector3((float)I.Status.U[7], (float)I.Status.U[3], (float)I.Status.U[10]);
                Uj_top = new Vector3((float)I.Status.U[7], (float)I.Status.U[2], (float)I.Status.U[11]);
                omega_top = new Vector3((float)I.Status.U[5], (float)((I.Status.U[10] - I.Status.U[11]) / I.Length), (float)((I.Status.U[2] - I.Status.U[3]) / I.Length));
                Ui_bot = new Vector3((float)I.Status.U[6], (float)I.Status.U[0], (float)I.Status.U[8]);
                Uj_bot = new Vector3((float)I.Status.U[6], (float)I.Status.U[1], (float)I.Status.U[9]);
                omega_bot = new Vector3((float)I.Status.U[4], (float)((I.Status.U[8] - I.Status.U[9]) / I.Length), (float)((I.Status.U[1] - I.Status.U[0]) / I.Length));
            }
            else
            {
                // With no response shown all motion vectors are zero, so both faces coincide with
                // the undeformed quad.
                omega_bot = omega_top = Uj_bot = Uj_top = Ui_bot = Ui_top = Vector3.Zero;
            }
            Vector3[] VGlob_top = new Vector3[4];
            Vector3[] VGlob_bot = new Vector3[4];
            // The four corners in VInt3D are in global coordinates; the motion is applied in the
            // interface's local system and the result is mapped back.
            for (var i = 0; i < 4; i++)
            {
                // From GlobalReferenceSystem to Local
                VGlob_top[i] = I.ReferenceSystem.GetVector3InLocalReferenceSystem(I.VInt3D[i]);
                // The bottom corner copies the undeformed local position before the top one is
                // shifted, so each face gets its own motion from the same base point.
                VGlob_bot[i] = VGlob_top[i];
                // Small rigid motion, translation plus omega cross position, scaled by the drawing
                // scale factor so picking matches the deformed shape on screen.
                VGlob_top[i] += ModelDrawer.ScaleFactorResponse * (Ui_top + Vector3.Cross(omega_top, VGlob_top[i]));
                VGlob_bot[i] += ModelDrawer.ScaleFactorResponse * (Ui_bot + Vector3.Cross(omega_bot, VGlob_bot[i]));

                VGlob_top[i] = I.ReferenceSystem.GetVector3InGlobalReferenceSystem(VGlob_top[i]);
                VGlob_bot[i] = I.ReferenceSystem.GetVector3InGlobalReferenceSystem(VGlob_bot[i]);
            }
            // Bottom face first, then top; both outcomes pass through CheckDistance into the
            // single Distance returned.
            PickingEngine.RayIntersectsPatch(ref ray, ref VGlob_bot[0], ref VGlob_bot[1], ref VGlob_bot[2], ref VGlob_bot[3], ref myDistance);
            ModelOperations.CheckDistance(ref Distance, myDistance);
            PickingEngine.RayIntersectsPatch(ref ray, ref VGlob_top[0], ref VGlob_top[1], ref VGlob_top[2], ref VGlob_top[3], ref myDistance);
            ModelOperations.CheckDistance(ref Distance, myDistance);

            VGlob_bot = null;
            VGlob_top = null;

            // A non-null distance after both tests is the only sign of a hit.
            if (Distance != null)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Draws the interface as a filled quad with a black outline from its undeformed corners;
        /// device and Camera are not read.
        /// </summary>
        public static void Draw(ref GraphicsDevice device, ref Camera Camera, Objects.Interface I, Color Colore, float Alpha)
        {
            var myVInt3D = I.VInt3D;
            // The same quad is drawn with both vertex orders, so the fill shows whichever side
            // faces the camera.
            Patch.Draw(myVInt3D[3], myVInt3D[2], myVInt3D[1], myVInt3D[0], Colore, Alpha);
            Patch.Draw(myVInt3D[0], myVInt3D[1], myVInt3D[2], myVInt3D[3], Colore, Alpha);
            // The true argument closes the outline back to the first corner.
            Polyline.Draw(ref myVInt3D, true, Color.Black, false);
            myVInt3D = null;
        }

        /// <summary>
        /// Splits I.Status.U into translation and rotation vectors for the top and bottom faces
        /// with the same index mapping IsRayIntersect uses; U needs at least twelve entries and
        /// Length must be non-zero for finite rotations.
        /// </summary>
        public static void GetDisplacementVectors(Objects.Interface I, out Vector3 Ui_top, out Vector3 Uj_top, out Vector3 omega_top, out Vector3 Ui_bot, out Vector3 Uj_bot, out Vector3 omega_bot)
        {
            Ui_top = new Vector3((float)I.Status.U[7], (float)I.Status.U[3], (float)I.Status.U[10]);
            Uj_top = new Vector3((float)I.Status.U[7], (float)I.Status.U[2], (float)I.Status.U[11]);
            // Example: U[5] = 0.01, U[10] = 0.4, U[11] = 0.2 and Length = 4 give omega_top =
            // (0.01, 0.05, ...), the last part coming from U[2] and U[3].
            omega_top = new Vector3((float)I.Status.U[5], (float)((I.Status.U[10] - I.Status.U[11]) / I.Length), (float)((I.Status.U[2] - I.Status.U[3]) / I.Length));
            Ui_bot = new Vector3((float)I.Status.U[6], (float)I.Status.U[0], (float)I.Status.U[8]);
            Uj_bot = new Vector3((float)I.Status.U[6], (float)I.Status.U[1], (float)I.Status.U[9]);
            omega_bot = new Vector3((float)I.Status.U[4], (float)((I.Status.U[8] - I.Status.U[9]) / I.Length), (float)((I.Status.U[1] - I.Status.U[0]) / I.Length));
        }

        /// <summary>
        /// Returns the four global corners of the top face (Top true) or bottom face, moved by the
        /// current response; with OnlyDispl the corners start at zero so just the scaled
        /// translation goes into the global mapping.
        /// </summary>
        internal static Vector3[] DisplacementsCurrent(Objects.Interface I, float ScaleFactorResponse, bool Top, bool OnlyDispl = false)
        {
            Vector3[] VGlob = new Vector3[4];

            Vector3 Ui_top, Uj_top, omega_top, Ui_bot, Uj_bot, omega_bot;
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
            {
                GetDisplacementVectors(I, out Ui_top, out Uj_top, out omega_top, out Ui_bot, out Uj_bot, out omega_bot);
            }
            else
            {
                omega_bot = Uj_bot = Ui_bot = omega_top = Uj_top = Ui_top = Vector3.Zero;
            }

            for (var i = 0; i < 4; i++)
            {
                // From Global to Local Reference System
                if (!OnlyDispl)
                {
                    // Skipped when OnlyDispl is set, leaving the default zero vector, so omega
                    // cross position adds nothing and only the translation term remains.
                    VGlob[i] = I.ReferenceSystem.GetVector3InLocalReferenceSystem(I.VInt3D[i]);
                }

                // This is for displacements at least
                if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
                {
                    // Top and bottom faces use separate translation and rotation vectors, matching
                    // the two faces tested in IsRayIntersect.
                    if (Top)
                    {
                        VGlob[i] += ModelDrawer.ScaleFactorResponse * (Ui_top + Vector3.Cross(omega_top, VGlob[i]));
                    }
                    else
                    {
                        VGlob[i] += ModelDrawer.ScaleFactorResponse * (Ui_bot + Vector3.Cross(omega_bot, VGlob[i]));
                    }
                }

                // Every corner passes through the global mapping, including the OnlyDispl case.
                VGlob[i] = I.ReferenceSystem.GetVector3InGlobalReferenceSystem(VGlob[i]);
            }

            return VGlob;
        }

        /// <summary>
        /// Forwards to the interface's own DrawDisplacements; collections is not passed on.
        /// </summary>
        public static void DrawDisplacements(ref GraphicsDevice device, ref Camera Camera, ref Collections collections, Objects.Interface I, ResponseTypeEnum response, Color Colore, float Alpha, float Thickness = 0)
        {
            I.DrawDisplacements(device, Camera, response, Colore, Alpha, Thickness);
        }

        /// <summary>
        /// Builds the screen quad and colour for spring p of the family selected by response, also
        /// returning the mapped value sigma (0 when the map range is empty or the family is not
        /// handled below).
        /// </summary>
        public static void GetSpringResponse(Objects.Interface I, ResponseTypeEnum response, int p, out Vector2[] Vertici, out System.Drawing.Color colore, out double sigma)
        {
            #region Inizializzazioni
            var myColore = Color.Black;
            var numeroMax = 1d;
            var numeroMin = -1d;
            colore = System.Drawing.Color.Blue;
            Vertici = new Vector2[4];
            sigma = 0d;
            #endregion
            #region Recupero i limiti della mappa impostati dall'utente

            // The colour map uses the limits set on Patch, replacing the starting values of 1 and
            // -1.
            numeroMax = XNALibrary.Geometry.Patch.MapMaxValue;
            numeroMin = XNALibrary.Geometry.Patch.MapMinValue;
            #endregion

            // The spring is fetched before the vertices are built; the switch below reads its F
            // and Area.
            Objects.Spring trasv = I.GetSpringByResponse(response, p);

            #region Definisco i vertici
            // The spring's cell is first found in intrinsic coordinates, then each corner is
            // mapped onto the interface's 2D corners.
            Vector2[] VertTemp = GetAreaTrasvSpringIntrinsicCoordinates(p, I, response);

            for (var i = 0; i < 4; i++)
            {
                Vertici[i] = GetAreaTrasvSpringCoordinate(i, VertTemp, I);
            }

            #endregion

            // When the map limits are equal there is no range to spread colours over, so the
            // zero-value colour is used and sigma stays 0.
            if (numeroMax != numeroMin)
            {
                // Compute the Response to map
                switch (response)
                {
                    case ResponseTypeEnum.InterfaceTransversal1:
                        // Transverse springs are shown as force per area, e.g. F = 20 on Area = 4
                        // gives sigma = 5; an Area of zero gives an infinite or NaN value.
                        sigma = trasv.F / trasv.Area;
                        break;

                    case ResponseTypeEnum.InterfaceTransversal2:
                        sigma = trasv.F / trasv.Area;
                        break;

                    case ResponseTypeEnum.InterfaceSlid:
                        // Sliding springs are mapped by their raw force with no area division.
                        sigma = trasv.F;
                        break;

                    case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                        sigma = trasv.F;
                        break;
                }
                // From response value (sigma) to Color
                myColore = CustomConverter.GetXNAColorFromValue(sigma, numeroMax, numeroMin, DefaultValues.GetColorModeEnumByResponseTypeEnum(response), 5);
            }
            else
            {
                // A default colour taken from DefaultValues, applied for the empty range.
                myColore = DefaultValues.ColorZeroValue;
            }

            // Only red, green and blue are copied, so the returned System.Drawing colour is fully
            // opaque whatever the source alpha.
            colore = System.Drawing.Color.FromArgb(myColore.R, myColore.G, myColore.B); // From usual Color to Winform Color
        }

        /// <summary>
        ///  Computes the Afference of the interface degrees of freedom
        /// </summary>
        public static int ComputeAff(ref Collections Collections, ref Objects.Interface I, int gdl, Objects.Node n1, Objects.Node n2, Objects.Element e1, Objects.Element e2, SortedList<int, Objects.Node> NodeList1, SortedList<int, Objects.Node> NodeList2)
        {
            // Rebuilds I.Aff from scratch and fills it once per parent side, side 0 from e1 and
            // NodeList1 and side 1 from e2 and NodeList2; the total returned is the sum of the
            // per-type overloads, each of which returns 0.
            var result = 0;
            Objects.Element e;
            var NodeList = new SortedList<int, Objects.Node>();

            // Every one of the DimAffTot rows gets a fresh empty matrix, so rows the side
            // overloads never touch stay empty rather than keeping older data.
            I.Aff = new List<AfferenceMatrix>(Enumerable.Repeat<AfferenceMatrix>(null, I.DimAffTot));
            for (var i = 0; i < I.DimAffTot; i++)
            {
                I.Aff[i] = new AfferenceMatrix();
            }

            // Side index i selects both the parent element and its node list and is passed on so
            // the overloads pick the row slots for that side.
            for (var i = 0; i < 2; i++)
            {
                if (i == 0)
                {
                    e = e1;
                    NodeList = NodeList1;
                }
                else
                {
                    e = e2;
                    NodeList = NodeList2;
                }

                // ParentTypeElement must hold at least two entries; a parent type not listed here
                // adds nothing for that side.
                switch (I.ParentTypeElement[i])
                {
                    case ElementTypeEnum.Quad:
                        result += ComputeAff(ref Collections, ref I, gdl, e.GetAs<Objects.Quad>(), n1, n2, i);
                        break;

                    case ElementTypeEnum.Vertex:
                        result += ComputeAff(ref Collections, ref I, gdl, e.GetAs<Objects.Vertex>(), n1, n2, NodeList, i);
                        break;

                    case ElementTypeEnum.Solid:
                        result += ComputeAff(ref Collections, ref I, gdl, e.GetAs<Objects.Solid>(), n1, n2, NodeList, i);
                        break;

                    case ElementTypeEnum.Restraint:
                        // A restrained side contributes no rows, so its slots stay as the empty
                        // matrices made above.
                        result += ComputeAff(ref I, i, gdl, e.GetAs<Objects.Restraint>());
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Quad variant that also takes a node list; the list is not read, and the steps match the
        /// seven-argument overload that ComputeAff's Quad case calls.
        /// </summary>
        private static int ComputeAff(ref Collections Collections, ref Objects.Interface I, int gdl, Objects.Quad q, Objects.Node myNode1, Objects.Node myNode2, SortedList<int, Objects.Node> NodeList, int i)
        {
            var result = 0;
            int I_hIdx, J_hIdx, k_hIdx, r_hIdx;
            var s_hIdx = new int[2];
            // Side 0 fills rows 0, 1, 4, the first flexional slot and the first two sliding slots;
            // side 1 fills rows 3, 2, 5 and the following slots, so the two sides interleave in
            // one row layout.
            if (i == 0)
            {
                I_hIdx = 0;
                J_hIdx = 1;
                k_hIdx = 4;
                r_hIdx = Objects.Interface.GetFlexionalGdl();
                s_hIdx[0] = (Objects.Interface.GetFlexionalGdl() + Objects.Interface.GetSlidingInplaneGdl());
                s_hIdx[1] = Objects.Interface.GetFlexionalGdl() + Objects.Interface.GetSlidingInplaneGdl() + 1;
            }
            else
            {
                I_hIdx = 3;
                J_hIdx = 2;
                k_hIdx = 5;
                r_hIdx = (Objects.Interface.GetFlexionalGdl() + 1);
                s_hIdx[0] = Objects.Interface.GetFlexionalGdl() + Objects.Interface.GetSlidingInplaneGdl() + 2;
                s_hIdx[1] = Objects.Interface.GetFlexionalGdl() + Objects.Interface.GetSlidingInplaneGdl() + 3;
            }

            // The point afferences at the two interface nodes are built with argument 2, and a
            // third at node 2 with argument 1.
            var myAff1 = q.PointAfference(myNode1.Point, I, 2);
            var myAff2 = q.PointAfference(myNode2.Point, I, 2);
            var myAff = q.PointAfference(myNode2.Point, I, 1);

            // Each row is the composition of the quad's own afference with the point afference,
            // expressing an interface dof through the quad's global dofs.
            I.Aff[I_hIdx].SetThrough(q.Aff, myAff1, 1);
            I.Aff[J_hIdx].SetThrough(q.Aff, myAff2, 1);

            I.Aff[r_hIdx].SetThrough(q.Aff, myAff, 1);

            // The rotation row collects the quad's rotation dofs in entries 3 to 5 weighted by the
            // components of axis e1; with e1 = (0.6, 0.8, 0) it gets two terms weighted 0.6 and
            // 0.8, and components under 1e-4 add none.
            if (Math.Abs(I.ReferenceSystem.e1.X) > 0.0001)
            {
                I.Aff[k_hIdx].Add_Gdl(q.Aff[3].Read_Gdl(0));
                I.Aff[k_hIdx].Add_Alfa(I.ReferenceSystem.e1.X);
            }

            if (Math.Abs(I.ReferenceSystem.e1.Y) > 0.0001)
            {
                I.Aff[k_hIdx].Add_Gdl(q.Aff[4].Read_Gdl(0));
                I.Aff[k_hIdx].Add_Alfa(I.ReferenceSystem.e1.Y);
            }

            if (Math.Abs(I.ReferenceSystem.e1.Z) > 0.0001)
            {
                I.Aff[k_hIdx].Add_Gdl(q.Aff[5].Read_Gdl(0));
                I.Aff[k_hIdx].Add_Alfa(I.ReferenceSystem.e1.Z);
            }

            // The two sliding rows use argument 3 at node 1 and then node 2; myAff is reassigned
            // for each.
            myAff = q.PointAfference(myNode1.Point, I, 3);
            I.Aff[s_hIdx[0]].SetThrough(q.Aff, myAff, 1);

            myAff = q.PointAfference(myNode2.Point, I, 3);
            I.Aff[s_hIdx[1]].SetThrough(q.Aff, myAff, 1);

            return result;
        }

        /// <summary>
        /// Quad variant used by ComputeAff; fills the same slots for side i from the quad's
        /// afference and the interface axis e1.
        /// </summary>
        private static int ComputeAff(ref Collections Collections, ref Objects.Interface I, int gdl, Objects.Quad q, Objects.Node myNode1, Objects.Node myNode2, int i)
        {
            var result = 0;

            int I_hIdx, J_hIdx, k_hIdx, r_hIdx;
            var s_hIdx = new int[2];
            if (i == 0)
            {
                I_hIdx = 0;
                J_hIdx = 1;
                k_hIdx = 4;
                r_hIdx = Objects.Interface.GetFlexionalGdl();
                s_hIdx[0] = (Objects.Interface.GetFlexionalGdl() + Objects.Interface.GetSlidingInplaneGdl());
                s_hIdx[1] = Objects.Interface.GetFlexionalGdl() + Objects.Interface.GetSlidingInplaneGdl() + 1;
            }
            else
            {
                I_hIdx = 3;
                J_hIdx = 2;
                k_hIdx = 5;
                r_hIdx = (Objects.Interface.GetFlexionalGdl() + 1);
                s_hIdx[0] = Objects.Interface.GetFlexionalGdl() + Objects.Interface.GetSlidingInplaneGdl() + 2;
                s_hIdx[1] = Objects.Interface.GetFlexionalGdl() + Objects.Interface.GetSlidingInplaneGdl() + 3;
            }

            var myAff1 = q.PointAfference(myNode1.Point, I, 2);
            var myAff2 = q.PointAfference(myNode2.Point, I, 2);
            var myAff = q.PointAfference(myNode2.Point, I, 1);

            I.Aff[I_hIdx].SetThrough(q.Aff, myAff1, 1);
            I.Aff[J_hIdx].SetThrough(q.Aff, myAff2, 1);

            I.Aff[r_hIdx].SetThrough(q.Aff, myAff, 1);

            // Same e1 projection as the other quad variant: one term per axis component whose size
            // exceeds 1e-4.
            if (Math.Abs(I.ReferenceSystem.e1.X) > 0.0001)
            {
                I.Aff[k_hIdx].Add_Gdl(q.Aff[3].Read_Gdl(0));
                I.Aff[k_hIdx].Add_Alfa(I.ReferenceSystem.e1.X);
            }

            if (Math.Abs(I.ReferenceSystem.e1.Y) > 0.0001)
            {
                I.Aff[k_hIdx].Add_Gdl(q.Aff[4].Read_Gdl(0));
                I.Aff[k_hIdx].Add_Alfa(I.ReferenceSystem.e1.Y);
            }

            if (Math.Abs(I.ReferenceSystem.e1.Z) > 0.0001)
            {
                I.Aff[k_hIdx].Add_Gdl(q.Aff[5].Read_Gdl(0));
                I.Aff[k_hIdx].Add_Alfa(I.ReferenceSystem.e1.Z);
            }

            myAff = q.PointAfference(myNode1.Point, I, 3);
            I.Aff[s_hIdx[0]].SetThrough(q.Aff, myAff, 1);

            myAff = q.PointAfference(myNode2.Point, I, 3);
            I.Aff[s_hIdx[1]].SetThrough(q.Aff, myAff, 1);

            return result;
        }

        /// <summary>
        /// Vertex variant: same slot layout as the quad variants, with point afferences written
        /// into fresh matrices by Vertex.PointAfference.
        /// </summary>
        private static int ComputeAff(ref Collections Collections, ref Objects.Interface I, int gdl, Objects.Vertex v, Objects.Node myNode1, Objects.Node myNode2, SortedList<int, Objects.Node> NodeList, int i)
        {
            var result = 0;

            // for the vertex element, there is not hOrientation
            int hIdx, iIdx, jIdx, dIdx;
            var s_hIdx = new int[2];
            if (i == 0)
            {
                hIdx = 0;
                iIdx = 1;
                jIdx = 4;
                dIdx = Objects.Interface.GetFlexionalGdl();
                s_hIdx[0] = Objects.Interface.GetFlexionalGdl() + Objects.Interface.GetSlidingInplaneGdl();
                s_hIdx[1] = Objects.Interface.GetFlexionalGdl() + Objects.Interface.GetSlidingInplaneGdl() + 1;
            }
            else
            {
                hIdx = 3;
                iIdx = 2;
                jIdx = 5;
                dIdx = (Objects.Interface.GetFlexionalGdl() + 1);
                s_hIdx[0] = Objects.Interface.GetFlexionalGdl() + Objects.Interface.GetSlidingInplaneGdl() + 2;
                s_hIdx[1] = Objects.Interface.GetFlexionalGdl() + Objects.Interface.GetSlidingInplaneGdl() + 3;
            }

            var myAff1 = new AfferenceMatrix();
            var myAff2 = new AfferenceMatrix();
            var myAff = new AfferenceMatrix();
            for (var k = 0; k < 3; k++)
            {
                if (!Operations.IsPointInPlane(v.VInt[k, 0], v.VInt[k, 1], v.VInt[k, 2], I.VInt3D[0]) || !Operations.IsPointInPlane(v.VInt[k, 0], v.VInt[k, 1], v.VInt[k, 2], I.VInt3D[1]))
                {
                }
                else if (Operations.IsPointInPlane(v.VInt[k, 0], v.VInt[k, 1], v.VInt[k, 2], I.VInt3D[2]))
                {
                }
            }

            // Each call fills the matrix passed by ref: node 1 and node 2 with argument 2, node 2
            // with argument 1.
            v.PointAfference(myNode1, ref myAff1, I, 2);
            v.PointAfference(myNode2, ref myAff2, I, 2);
            v.PointAfference(myNode2, ref myAff, I, 1);

            I.Aff[hIdx].SetThrough(v.Aff, myAff1, 1);
            I.Aff[iIdx].SetThrough(v.Aff, myAff2, 1);
            I.Aff[dIdx].SetThrough(v.Aff, myAff, 1);

            // Rotation row built from the vertex's rotation rows 3 to 5 weighted by e1, skipping
            // components under 1e-4.
            if (Math.Abs(I.ReferenceSystem.e1.X) > 0.0001)
            {
                I.Aff[jIdx].Add_Gdl(v.Aff[3].Read_Gdl(0));
                I.Aff[jIdx].Add_Alfa(I.ReferenceSystem.e1.X);
            }

            if (Math.Abs(I.ReferenceSystem.e1.Y) > 0.0001)
            {
                I.Aff[jIdx].Add_Gdl(v.Aff[4].Read_Gdl(0));
                I.Aff[jIdx].Add_Alfa(I.ReferenceSystem.e1.Y);
            }

            if (Math.Abs(I.ReferenceSystem.e1.Z) > 0.0001)
            {
                I.Aff[jIdx].Add_Gdl(v.Aff[5].Read_Gdl(0));
                I.Aff[jIdx].Add_Alfa(I.ReferenceSystem.e1.Z);
            }

            // For Vertex, hOrientation does not exist
            v.PointAfference(myNode1, ref myAff, I, 3);
            // myAff is refilled for node 1 and then node 2 with argument 3, and each result is
            // composed into its sliding slot right away, before being overwritten.
            I.Aff[s_hIdx[0]].SetThrough(v.Aff, myAff, 1);

            v.PointAfference(myNode2, ref myAff, I, 3);
            I.Aff[s_hIdx[1]].SetThrough(v.Aff, myAff, 1);

            return result;
        }

        /// <summary>
        /// Solid variant: the same slot layout, but the rotation row is built by chaining the point
        /// afference through the solid's own rows instead of projecting on e1.
        /// </summary>
        private static int ComputeAff(ref Collections Collections, ref Objects.Interface I, int gdl, Objects.Solid s, Objects.Node myNode1, Objects.Node myNode2, SortedList<int, Objects.Node> NodeList, int i)
        {
            var result = 0;

            // for the solid element, there is not hOrientation
            int sIdx, tIdx, hIdx, dIdx;
            var s_hIdx = new int[2];

            if (i == 0)
            {
                sIdx = 0;
                tIdx = 1;
                hIdx = 4;
                dIdx = Objects.Interface.GetFlexionalGdl();
                s_hIdx[0] = Objects.Interface.GetFlexionalGdl() + Objects.Interface.GetSlidingInplaneGdl();
                s_hIdx[1] = Objects.Interface.GetFlexionalGdl() + Objects.Interface.GetSlidingInplaneGdl() + 1;
            }
            else
            {
                sIdx = 3;
                tIdx = 2;
                hIdx = 5;
                dIdx = (Objects.Interface.GetFlexionalGdl() + 1);
                s_hIdx[0] = Objects.Interface.GetFlexionalGdl() + Objects.Interface.GetSlidingInplaneGdl() + 2;
                s_hIdx[1] = Objects.Interface.GetFlexionalGdl() + Objects.Interface.GetSlidingInplaneGdl() + 3;
            }

            var myAff1 = new AfferenceMatrix();
            var myAff2 = new AfferenceMatrix();
            var myAff = new AfferenceMatrix();

            // The point afference at node 2 with argument 1 stays in myAff and drives the rotation
            // row built next.
            SolidOperations.PointAfference(s, myNode1, ref myAff1, I, 2);
            SolidOperations.PointAfference(s, myNode2, ref myAff2, I, 2);
            SolidOperations.PointAfference(s, myNode2, ref myAff, I, 1);

            I.Aff[sIdx].SetThrough(s.Aff, myAff1, 1);
            I.Aff[tIdx].SetThrough(s.Aff, myAff2, 1);
            I.Aff[dIdx].SetThrough(s.Aff, myAff, 1);

            // For each column of myAff, the solid row at index gdl + 2 is appended with
            // coefficients multiplied together; e.g. a column with gdl 1 and alfa 0.5 reads
            // s.Aff[3], and its entry (10, 1.0) becomes (10, 0.5).
            for (var which_Column = 0; which_Column < myAff.N; which_Column++)
            {
                // The rotation row is filled only when myAff has at most three columns; with more
                // it stays empty.
                if (myAff.N > 3)
                {
                    continue;
                }

                for (var r = 0; r < s.Aff[myAff.Read_Gdl(which_Column) + 3 - 1].N; r++)
                {
                    I.Aff[hIdx].Add_Gdl(s.Aff[myAff.Read_Gdl(which_Column) + 3 - 1].Read_Gdl(r));
                    I.Aff[hIdx].Add_Alfa(myAff.Read_Alfa(which_Column) * s.Aff[myAff.Read_Gdl(which_Column) + 3 - 1].Read_Alfa(r));
                }
            }
            {
                // For solid, hOrientation does not exist
                SolidOperations.PointAfference(s, myNode1, ref myAff, I, 3);
                // myAff is overwritten here, so the rotation row must be complete before these
                // calls.
                I.Aff[s_hIdx[0]].SetThrough(s.Aff, myAff, 1);

                SolidOperations.PointAfference(s, myNode2, ref myAff, I, 3);
                I.Aff[s_hIdx[1]].SetThrough(s.Aff, myAff, 1);

                return result;
            }
        }

        /// <summary>
        /// Restraint variant: writes no rows and returns 0.
        /// </summary>
        private static int ComputeAff(ref Objects.Interface I, int index_elem, int gdl, Objects.Restraint r)
        {
            var result = 0;
            return result;
        }

        /// <summary>
        /// Recomputes the interface stiffness for the chosen part and returns in K_old the change
        /// for that block: the upper triangle holds new minus old, the lower triangle only minus
        /// old.
        /// </summary>
        public static void ComputeK(ref Objects.Interface I, ref MatrixBase K_old, SubInterfaceK typeK)
        {
            // K_old starts at zero, so for the all choice it comes back zero while all three
            // blocks are still recomputed.
            K_old.SetZero();

            // The old block is stored negated before recomputation; for example an old K(0,0) of 5
            // and a new one of 7 leave K_old(0,0) = 2.
            if (typeK == SubInterfaceK.fless)
            {
                for (var i = 0; i < I.DimAff[0]; i++)
                {
                    for (var j = 0; j < I.DimAff[0]; j++)
                    {
                        K_old.Set(i, j, -I.Status.K.Read(i, j));
                    }
                }
            }
            else if (typeK == SubInterfaceK.slid)
            {
                for (var i = 0; i < I.DimAff[1]; i++)
                {
                    for (var j = 0; j < I.DimAff[1]; j++)
                    {
                        K_old.Set(i, j, -I.Status.Kslid.Read(i, j));
                    }
                }
            }
            else if (typeK == SubInterfaceK.slidOutPlan)
            {
                for (var i = 0; i < I.DimAff[2]; i++)
                {
                    for (var j = 0; j < I.DimAff[2]; j++)
                    {
                        K_old.Set(i, j, -I.Status.KslidOutPlan.Read(i, j));
                    }
                }
            }

            // Computa Kelem
            if (typeK == SubInterfaceK.all)
            {
                // Each builder overwrites its block of I.Status, so the negated copy above must be
                // taken first.
                ComputeKfless(ref I);
                ComputeKslid(ref I);
                ComputeKslidOutPlan(ref I);
            }
            else if (typeK == SubInterfaceK.fless)
            {
                ComputeKfless(ref I);
            }
            else if (typeK == SubInterfaceK.slid)
            {
                ComputeKslid(ref I);
            }
            else if (typeK == SubInterfaceK.slidOutPlan)
            {
                ComputeKslidOutPlan(ref I);
            }

            // Computa Kglobale nel sistema relativo di Kelem (imponendo W=0)
            if (typeK == SubInterfaceK.fless)
            {
                // Only entries with j >= i get the new values added, the same upper triangle the
                // builders write.
                for (var i = 0; i < I.DimAff[0]; i++)
                {
                    for (var j = i; j < I.DimAff[0]; j++)
                    {
                        K_old.Set(i, j, K_old.Read(i, j) + I.Status.K.Read(i, j));
                    }
                }
            }
            else if (typeK == SubInterfaceK.slid)
            {
                for (var i = 0; i < I.DimAff[1]; i++)
                {
                    for (var j = i; j < I.DimAff[1]; j++)
                    {
                        K_old.Set(i, j, K_old.Read(i, j) + I.Status.Kslid.Read(i, j));
                    }
                }
            }
            else if (typeK == SubInterfaceK.slidOutPlan)
            {
                for (var i = 0; i < I.DimAff[2]; i++)
                {
                    for (var j = i; j < I.DimAff[2]; j++)
                    {
                        K_old.Set(i, j, K_old.Read(i, j) + I.Status.KslidOutPlan.Read(i, j));
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the flexional builder by group count: exactly one group goes to the
        /// non-interacting version.
        /// </summary>
        private static void ComputeKfless(ref Objects.Interface I)
        {
            if (I.Ngroup == 1)
            {
                ComputeKflessNoInteract(ref I);
            }
            else
            {
                ComputeKflessInteract(ref I);
            }
        }

        private static void ComputeKflessInteract(ref Objects.Interface I)
        {
        }

        /// <summary>
        /// Builds the upper triangle of the flexional block I.Status.K from the tangent stiffness
        /// and geometry of every transverse spring in the Nrow by Ncol grid, with rows 4 and 5
        /// added when DimAff[2] &gt; 0.
        /// </summary>
        private static void ComputeKflessNoInteract(ref Objects.Interface I)
        {
            int i, j;
            double K;
            var K_dx_dx = 0d;
            var K_dx_sx = 0d;
            var K_sx_sx = 0d;
            double ijDifference = 0;
            var sSigma = 0d;
            var iSigma = 0d;

            // Elastic contribution
            for (i = 0; i < I.Nrow; i++)
            {
                for (j = 0; j < I.Ncol; j++)
                {
                    // GeometrySpring returns the spring's lever quantities by ref, and each is
                    // weighted by the spring's tangent stiffness in the sums.
                    I.GeometrySpring(i, j, ref ijDifference, ref sSigma, ref iSigma);
                    K = I.Trasv_1[I.idx(i, j)].K_tang;
                    K_dx_dx += K * ijDifference * ijDifference;
                    K_dx_sx += K * ijDifference * sSigma;
                    K_sx_sx += K * sSigma * sSigma;
                }
            }

            // iSigma is reused to hold Length squared; with Length = 2 and one spring K = 4,
            // ijDifference = 1, sSigma = 1, each of the three sums ends at 4 / 4 = 1.
            iSigma = I.Length * I.Length;
            K_dx_dx /= iSigma;
            K_dx_sx /= iSigma;
            K_sx_sx /= iSigma;

            // FInterface bifrottuale!
            // FInterface d'angolo NON VINCOLATA (fra due Elements non vincolatii)
            if (!I.InterfacciaVincolata())
            {
                // Free case: a symmetric 4x4 pattern in which each end couples with opposite signs
                // to the other, with only the upper triangle stored.
                I.Status.K.Set(0, 0, K_sx_sx);
                I.Status.K.Set(0, 1, K_dx_sx);
                I.Status.K.Set(0, 2, -K_dx_sx);
                I.Status.K.Set(0, 3, -K_sx_sx);

                I.Status.K.Set(1, 1, K_dx_dx);
                I.Status.K.Set(1, 2, -K_dx_dx);
                I.Status.K.Set(1, 3, -K_dx_sx);

                I.Status.K.Set(2, 2, K_dx_dx);
                I.Status.K.Set(2, 3, K_dx_sx);

                I.Status.K.Set(3, 3, K_sx_sx);
            }
            else
            {
                // FInterface d'angolo VINCOLATA (fra due Elements vincolatii)
                var K_yi_yi = 0d;
                var K_yi_yj = 0d;
                var K_yj_yj2 = 0d;
                // Loops run column first and call GeometrySpring with the indices swapped, so
                // iSigma here is the one returned for the cell being summed.
                for (i = 0; i < I.Ncol; i++)
                {
                    for (j = 0; j < I.Nrow; j++)
                    {
                        I.GeometrySpring(j, i, ref ijDifference, ref sSigma, ref iSigma);
                        K = I.Trasv_1[I.idx(j, i)].K_tang;
                        K_yi_yi += K;
                        K_yi_yj += -K * iSigma;
                        K_yj_yj2 += K * iSigma * iSigma;
                    }
                }

                // Rows 0 and 1 take the summed spring stiffness and its first and second moments
                // about iSigma instead of the free-case terms.
                I.Status.K.Set(0, 0, K_yi_yi);
                I.Status.K.Set(0, 1, K_yi_yj);
                I.Status.K.Set(1, 1, K_yj_yj2);

                K_yi_yi = 0;
                K_yi_yj = 0;

                I.Status.K.Set(0, 0, I.Status.K.Read(0, 0) + K_yi_yi);
                I.Status.K.Set(1, 1, I.Status.K.Read(1, 1) + K_yi_yj);

                // The coupling entries reuse the sums from the free case, combined through half
                // the length for row 1.
                I.Status.K.Set(0, 2, -K_dx_dx - K_dx_sx);
                I.Status.K.Set(0, 3, -K_dx_sx - K_sx_sx);
                I.Status.K.Set(1, 2, (K_dx_sx * I.Length) / 2d - K_dx_dx * I.Length / 2d);
                I.Status.K.Set(1, 3, (K_sx_sx * I.Length) / 2d - (K_dx_sx * I.Length) / 2d);
                I.Status.K.Set(2, 2, K_dx_dx);
                I.Status.K.Set(2, 3, K_dx_sx);
                I.Status.K.Set(3, 3, K_sx_sx);
            }

            // 6 gdl = I.DimAff
            if (I.DimAff[2] > 0)
            {
                // Torsion-like rows 4 and 5 are filled only when DimAff[2] is positive; K_tx_tx
                // first sums K times eccentricity squared over all springs.
                var K_tx_tx = 0d;
                var K_tx_ty = 0d;

                for (i = 0; i < I.Ncol; i++)
                {
                    for (j = 0; j < I.Nrow; j++)
                    {
                        var ecc = I.EccSpring(j, i);
                        K_tx_tx += I.Trasv_1[I.idx(j, i)].K_tang * ecc * ecc;
                    }
                }

                // The two rows get equal diagonals and an opposite coupling, e.g. a sum of 3 gives
                // (4,4) = 3, (5,5) = 3, (4,5) = -3.
                I.Status.K.Set(4, 4, K_tx_tx);
                I.Status.K.Set(5, 5, K_tx_tx);
                I.Status.K.Set(4, 5, -K_tx_tx);

                K_tx_tx = 0;
                K_tx_ty = 0;
                // Both sums restart at zero and now hold the eccentricity coupled with sSigma and
                // with ijDifference, divided by the length below.
                for (i = 0; i < I.Ncol; i++)
                {
                    for (j = 0; j < I.Nrow; j++)
                    {
                        I.GeometrySpring(j, i, ref ijDifference, ref sSigma, ref iSigma);
                        var K2 = I.Trasv_1[I.idx(j, i)].K_tang;
                        var ecc = I.EccSpring(j, i);
                        K_tx_tx += K2 * sSigma * ecc;
                        K_tx_ty += K2 * ijDifference * ecc;
                    }
                }

                K_tx_tx /= I.Length;
                K_tx_ty /= I.Length;

                // Per I_DimAff = 6  - FInterface hinged row either fixed, or fixed on faces on one side
                if (!I.InterfacciaVincolata())
                {
                    // Free case: rows 0 to 3 couple to column 4 with one sign pattern and to
                    // column 5 with the opposite one.
                    I.Status.K.Set(0, 4, -K_tx_tx);
                    I.Status.K.Set(1, 4, -K_tx_ty);
                    I.Status.K.Set(2, 4, K_tx_ty);
                    I.Status.K.Set(3, 4, K_tx_tx);

                    I.Status.K.Set(0, 5, K_tx_tx);
                    I.Status.K.Set(1, 5, K_tx_ty);
                    I.Status.K.Set(2, 5, -K_tx_ty);
                    I.Status.K.Set(3, 5, -K_tx_tx);
                }
                else
                {
                    // Per I_DimAff = 6  - FInterface row completely fixed
                    I.Status.K.Set(0, 4, -K_tx_tx - K_tx_ty);
                    // Restrained case: row 0 takes the sum of both couplings and row 1 their
                    // difference times half the length, as in the flexional block.
                    I.Status.K.Set(1, 4, (-K_tx_ty + K_tx_tx) * I.Length / 2);
                    I.Status.K.Set(2, 4, K_tx_ty);
                    I.Status.K.Set(3, 4, K_tx_tx);

                    I.Status.K.Set(0, 5, K_tx_tx + K_tx_ty);
                    I.Status.K.Set(1, 5, (K_tx_ty - K_tx_tx) * I.Length / 2);
                    I.Status.K.Set(2, 5, -K_tx_ty);
                    I.Status.K.Set(3, 5, -K_tx_tx);
                }
            }
        }

        /// <summary>
        /// Builds the 2x2 sliding block from the first sliding spring: k on the diagonal and -k off
        /// it, e.g. k = 50 gives (0,0) = 50, (0,1) = -50, (1,1) = 50.
        /// </summary>
        private static void ComputeKslid(ref Objects.Interface I)
        {
            double K = 0;

            if (!I.InterfacciaVincolata())
            {
                K = 0;
            }
            else
            {
                K = 0;
            }

            // Only Slid[0] is read, so the block reflects a single sliding spring.
            var K_dx_dx = I.Slid[0].K_tang;

            I.Status.Kslid.Set(0, 0, K_dx_dx + K);
            I.Status.Kslid.Set(0, 1, -K_dx_dx);
            I.Status.Kslid.Set(1, 1, K_dx_dx);
        }

        /// <summary>
        /// Builds the out-of-plane sliding block, either 6x6 from four springs or 4x4 from two; any
        /// other DimAff[2] leaves the block as it was.
        /// </summary>
        private static void ComputeKslidOutPlan(ref Objects.Interface I)
        {
            double K, rad;

            if (!I.InterfacciaVincolata())
            {
                K = 0;
                rad = 0;
            }
            else
            {
                K = 0;
                rad = 0;
            }

            // Six dofs: springs 0 to 3 sit on the diagonal of rows 0 to 3, springs 0 and 1 join
            // dof 4 and springs 2 and 3 join dof 5.
            if (I.DimAff[2] == 6)
            {
                I.Status.KslidOutPlan.Set(0, 0, I.SlidOutPlan[0].K_tang + K + rad / I.Length);
                I.Status.KslidOutPlan.Set(1, 1, I.SlidOutPlan[1].K_tang);

                I.Status.KslidOutPlan.Set(2, 2, I.SlidOutPlan[2].K_tang + K - rad / I.Length);
                I.Status.KslidOutPlan.Set(3, 3, I.SlidOutPlan[3].K_tang);

                // Each spring couples its own dof to the shared one with a negative entry, and the
                // shared diagonal sums the stiffness of its two springs.
                I.Status.KslidOutPlan.Set(0, 4, -I.SlidOutPlan[0].K_tang);
                I.Status.KslidOutPlan.Set(1, 4, -I.SlidOutPlan[1].K_tang);
                I.Status.KslidOutPlan.Set(4, 4, I.SlidOutPlan[0].K_tang + I.SlidOutPlan[1].K_tang);

                I.Status.KslidOutPlan.Set(2, 5, -I.SlidOutPlan[2].K_tang);
                I.Status.KslidOutPlan.Set(3, 5, -I.SlidOutPlan[3].K_tang);
                I.Status.KslidOutPlan.Set(5, 5, I.SlidOutPlan[2].K_tang + I.SlidOutPlan[3].K_tang);
            }
            else if (I.DimAff[2] == 4)
            {
                double K_xi_xi, K_xi_xj;
                // Four dofs: each spring spreads with weights 3/4 and 1/4, the same weights
                // UpdateLoadVector uses for these forces.
                var pInt = 3d / 4d;
                var pExt = 1d / 4d;

                K_xi_xi = I.SlidOutPlan[0].K_tang;
                K_xi_xj = I.SlidOutPlan[1].K_tang;

                // Example with both springs at 16: (0,0) = 16*9/16 + 16*1/16 = 10 and (0,1) =
                // 32*3/16 = 6.
                I.Status.KslidOutPlan.Set(0, 0, K_xi_xi * pInt * pInt + K_xi_xj * pExt * pExt);
                I.Status.KslidOutPlan.Set(0, 1, (K_xi_xi + K_xi_xj) * pExt * pInt);
                I.Status.KslidOutPlan.Set(0, 2, -K_xi_xi * pInt * pInt - K_xi_xj * pExt * pExt);
                I.Status.KslidOutPlan.Set(0, 3, -(K_xi_xi + K_xi_xj) * pExt * pInt);
                I.Status.KslidOutPlan.Set(1, 1, K_xi_xi * pExt * pExt + K_xi_xj * pInt * pInt);
                I.Status.KslidOutPlan.Set(1, 2, -(K_xi_xi + K_xi_xj) * pExt * pInt);
                I.Status.KslidOutPlan.Set(1, 3, -K_xi_xi * pExt * pExt - K_xi_xj * pInt * pInt);
                I.Status.KslidOutPlan.Set(2, 2, K_xi_xi * pInt * pInt + K_xi_xj * pExt * pExt);
                I.Status.KslidOutPlan.Set(2, 3, (K_xi_xi + K_xi_xj) * pExt * pInt);
                I.Status.KslidOutPlan.Set(3, 3, K_xi_xi * pExt * pExt + K_xi_xj * pInt * pInt);
            }
        }

        /// <summary>
        /// Returns the negated sum of the force increments of all Nrow times Ncol transverse
        /// springs, capped at 100 from above only.
        /// </summary>
        private static double ComputeDN(ref Objects.Interface I)
        {
            var result = 0d;
            for (var i = 0; i < I.Nrow * I.Ncol; i++)
            {
                result -= I.Trasv_1[i].dF;
            }

            // For increments of -30 and -80 the sum is 110 and the result is cut to 100; negative
            // totals pass unchanged.
            if (result > 1e2) // 100
            {
                result = 1e2;
            }

            return result;
        }

        /// <summary>
        /// Moves the force of one spring into the local vector F and clears it on the spring; only
        /// the flexional case then adds F into the global vector F_glo.
        /// </summary>
        public static void DownLoadSpring(ref Objects.Interface I, SubInterfaceK position, int id, ref double[] F, ref double[] F_glo)
        {
            Objects.Spring myMS;
            var i = 0; // Indice dei DGDL

            // F must hold at least DimAffTot entries, and all of them are cleared first.
            for (i = 0; i < I.DimAffTot; i++)
            {
                F[i] = 0;
            }

            switch (position)
            {
                case SubInterfaceK.fless:
                    myMS = I.Trasv_1[id];

                    int Get_i1, Get_j1, j;
                    Get_i1 = Get_j1 = 0;

                    // The flat spring index is turned into its row and column, needed by Getdi,
                    // Getdj and EccSpring.
                    I.idx(id, ref Get_i1, ref Get_j1);
                    if (!I.InterfacciaVincolata())
                    {
                        // FInterface bifrottuale
                        F[3] = myMS.F * I.Getdj(Get_i1, Get_j1) / I.Length; // Elem 1 (j)

                        // Free case: force F = 10, Length = 2 and dj = 1.5 give F[3] = 7.5 and
                        // F[0] = -7.5; di = 0.5 gives F[2] = 2.5 and F[1] = -2.5.
                        F[0] = -F[3];

                        F[2] = myMS.F * I.Getdi(Get_i1, Get_j1) / I.Length; // Elem 2 (i)

                        F[1] = -F[2];
                    }
                    else
                    {
                        // FInterface vincolata
                        F[3] = myMS.F * I.Getdj(Get_i1, Get_j1) / I.Length; // Elem 1 (j)
                        F[2] = myMS.F * I.Getdi(Get_i1, Get_j1) / I.Length; // Elem 2 (i)
                        // Restrained case with the same numbers: F[0] = -10 and F[1] = 0.5 * 2 *
                        // (7.5 - 2.5) = 5.
                        F[0] = -F[2] - F[3];
                        F[1] = .5 * I.Length * (F[3] - F[2]);
                    }

                    // The eccentric force gives equal and opposite entries on rows 4 and 5.
                    F[4] = myMS.F * I.EccSpring(Get_i1, Get_j1);

                    F[5] = -F[4];

                    // Clearing the spring force makes a second call for the same spring add
                    // nothing more.
                    myMS.F = 0;

                    // Only the first DimAff[0] rows are scattered, each through its afference row,
                    // with gdl numbers shifted to zero-based indices.
                    for (i = 0; i < I.DimAff[0]; i++)
                    {
                        for (j = 0; j < I.Aff[i].N; j++)
                        {
                            F_glo[I.Aff[i].Read_Gdl(j) - 1] = F_glo[I.Aff[i].Read_Gdl(j) - 1] + F[i] * I.Aff[i].Read_Alfa(j);
                        }
                    }

                    break;

                case SubInterfaceK.slid:
                    myMS = I.Slid[id];
                    // Sliding forces fill rows 6 and 7 with opposite signs; F_glo is not touched
                    // here.
                    F[7] = myMS.F;
                    F[6] = -myMS.F;
                    myMS.F = 0;
                    break;

                case SubInterfaceK.slidOutPlan:
                    myMS = I.SlidOutPlan[id];
                    // The spring is matched by key against SlidOutPlan[0]; that one fills rows 10
                    // and 8, any other fills rows 11 and 9.
                    if (myMS.Key == I.SlidOutPlan[0].Key)
                    {
                        F[10] = myMS.F;
                        F[8] = -myMS.F;
                    }
                    else
                    {
                        F[11] = myMS.F;
                        F[9] = -myMS.F;
                    }

                    myMS.F = 0;
                    break;
            }
        }

        /// <summary>
        /// Adds the solver's increment to the interface's local displacements: each local dof gets
        /// the sum over its afference row of solution value times coefficient times m.
        /// </summary>
        public static void UpdateUElem(ref Objects.Interface I, ref LinearSystem A, double m)
        {
            for (var i = 0; i < I.DimAffTot; i++)
            {
                for (var j = 0; j < I.Aff[i].N; j++)
                {
                    // Example: a row with gdl 5 and alfa 0.5, solution value 0.02 at index 4 and m
                    // = 1 adds 0.01 to U[i].
                    I.Status.U[i] += A.GetX(I.Aff[i].Read_Gdl(j) - 1) * I.Aff[i].Read_Alfa(j) * m;
                }
            }
        }

        /// <summary>
        /// Total resultants from all four spring families, starting from zero vectors.
        /// </summary>
        public static void CalcolaRisultanti(Objects.Interface I, out Vector3 Forze, out Vector3 Momenti)
        {
            Forze = new Vector3();
            Momenti = new Vector3();
            // Each call adds onto the same Forze and Momenti, so the order of families does not
            // change the totals.
            CalcolaRisultanti(I, ResponseTypeEnum.InterfaceTransversal1, ref Forze, ref Momenti);
            CalcolaRisultanti(I, ResponseTypeEnum.InterfaceTransversal2, ref Forze, ref Momenti);
            CalcolaRisultanti(I, ResponseTypeEnum.InterfaceSlid, ref Forze, ref Momenti);
            CalcolaRisultanti(I, ResponseTypeEnum.InterfaceSlidOutOfPlan, ref Forze, ref Momenti);
        }

        /// <summary>
        /// Adds the force and moment of one spring family to Forze and Momenti in the interface's
        /// local frame; a null family list adds nothing.
        /// </summary>
        public static void CalcolaRisultanti(Objects.Interface I, ResponseTypeEnum response, ref Vector3 Forze, ref Vector3 Momenti)
        {
            var rsInterface = new Objects.ReferenceSystem();
            // Lever arms are measured in a reference system whose origin is at (Length / 2, 0, 0).
            rsInterface.Origin = new Vector3((float)I.Length / 2, 0, 0);
            // Il calcolo va fatto sempre nel riferimento locale dell'elemento.
            Vector2 VertTemp;
            Vector3 toCdg;

            var count = 0;
            // The count comes from the family list that response selects; any other response
            // leaves it at 0 and the loop does not run.
            switch (response)
            {
                case ResponseTypeEnum.InterfaceTransversal1:
                    if (I.Trasv_1 != null)
                    {
                        count = I.Trasv_1.Count;
                    }

                    break;
                case ResponseTypeEnum.InterfaceTransversal2:
                    if (I.Trasv_2 != null)
                    {
                        count = I.Trasv_2.Count;
                    }

                    break;
                case ResponseTypeEnum.InterfaceSlid:
                    if (I.Slid != null)
                    {
                        count = I.Slid.Count;
                    }

                    break;
                case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                    if (I.SlidOutPlan != null)
                    {
                        count = I.SlidOutPlan.Count;
                    }

                    break;
            }

            toCdg = new Vector3();
            float Valore;
            // For transverse springs the lever arm is the mean of the cell's four mapped corners,
            // taken in the shifted frame.
            for (var p = 0; p < count; p++)
            {
                Vector2[] VertTemp2 = GetAreaTrasvSpringIntrinsicCoordinates(p, I, response);
                if (response == ResponseTypeEnum.InterfaceTransversal1 || response == ResponseTypeEnum.InterfaceTransversal2)
                {
                    toCdg.X = 0;
                    toCdg.Y = 0;
                    toCdg.Z = 0;
                    for (var o = 0; o < 4; o++)
                    {
                        VertTemp = GetAreaTrasvSpringCoordinate(o, VertTemp2, I);
                        toCdg += rsInterface.GetVector3InLocalReferenceSystem(new Vector3(VertTemp, 0));
                    }

                    toCdg /= 4;
                }
                else if (response == ResponseTypeEnum.InterfaceSlidOutOfPlan)
                {
                    // Out-of-plane springs use a lever of plus half the length for index 0 and
                    // minus half for index 1.
                    if (p == 0)
                    {
                        toCdg.X = (float)I.Length / 2;
                    }

                    if (p == 1)
                    {
                        toCdg.X = -((float)I.Length / 2);
                    }
                }

                Valore = 0;
                switch (response)
                {
                    case ResponseTypeEnum.InterfaceTransversal1:
                        Valore = Convert.ToSingle(I.Trasv_1[p].F);
                        // Transverse forces act along Y and give moments about Z from the X lever
                        // and about X from the Y lever.
                        Forze.Y += Valore;
                        Momenti.Z += Valore * toCdg.X;
                        Momenti.X += Valore * toCdg.Y;
                        break;

                    case ResponseTypeEnum.InterfaceTransversal2:
                        Valore = Convert.ToSingle(I.Trasv_2[p].F);
                        Forze.Y += Valore;
                        Momenti.Z += Valore * toCdg.X;
                        Momenti.X += Valore * toCdg.Y;
                        break;

                    case ResponseTypeEnum.InterfaceSlid:
                        Valore = Convert.ToSingle(I.Slid[p].F);
                        // Sliding forces add only to X; no moment is taken.
                        Forze.X += Valore;
                        break;

                    case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                        Valore = Convert.ToSingle(I.SlidOutPlan[p].F);
                        // Out-of-plane forces act along Z with a moment about Y from the X lever;
                        // e.g. a force of 4 at a lever of 1.5 adds 6.
                        Forze.Z += Valore;
                        Momenti.Y += Valore * toCdg.X;
                        break;
                }
            }
        }

        public static void Set(ref Objects.Interface I, Collections Collections, List<int> nodesKey, int MaterialKey1, int MaterialKey2, Objects.Element e1, Objects.Element e2, List<Vector3> NodeList)
        {
        }

        /// <summary>
        /// True when either parent element is a restraint.
        /// </summary>
        private static bool IsRestrained(ref Objects.Interface I)
        {
            if (I.ParentTypeElement1 == ElementTypeEnum.Restraint || I.ParentTypeElement2 == ElementTypeEnum.Restraint)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Labels every spring with the interface key, element type, its index and its family;
        /// Trasv_1, Slid and SlidOutPlan must be non-null, Trasv_2 may be missing.
        /// </summary>
        public static void SetSpringProperty(ref Objects.Interface I)
        {
            for (var i = 0; i < I.Trasv_1.Count; i++)
            {
                I.Trasv_1[i].SetSpringProperty(I.Key, I.TypeElem, i, SpringPurposeEnum.Transversal1);
            }

            // Only the second transverse family is checked for null.
            if (I.Trasv_2 != null)
            {
                for (var i = 0; i < I.Trasv_2.Count; i++)
                {
                    I.Trasv_2[i].SetSpringProperty(I.Key, I.TypeElem, i, SpringPurposeEnum.Transversal2);
                }
            }

            for (var i = 0; i < I.Slid.Count; i++)
            {
                I.Slid[i].SetSpringProperty(I.Key, I.TypeElem, i, SpringPurposeEnum.Slid);
            }

            for (var i = 0; i < I.SlidOutPlan.Count; i++)
            {
                I.SlidOutPlan[i].SetSpringProperty(I.Key, I.TypeElem, i, SpringPurposeEnum.SlidOutOfPlan);
            }
        }

        /// <summary>
        /// Area of the mapped cell at a 1-based row and column.
        /// </summary>
        private static double GetAreaSpring(int idRow, int idSpring, Objects.Interface I)
        {
            return Operations.Area(GetTrasvSpringCoordinates(idRow, idSpring, I), true);
        }

        /// <summary>
        /// Area of the cell of spring p in the family chosen by response.
        /// </summary>
        private static double GetAreaSpring(int p, Objects.Interface I, ResponseTypeEnum response)
        {
            return Operations.Area(GetAreaSpringCoordinates(p, I, response), true);
        }

        /// <summary>
        /// Intrinsic corners of the spring's cell mapped onto the interface plane.
        /// </summary>
        private static Vector2[] GetAreaSpringCoordinates(int p, Objects.Interface I, ResponseTypeEnum response)
        {
            return GetAreaTrasvSpringCoordinates(GetAreaTrasvSpringIntrinsicCoordinates(p, I, response), I);
        }

        private static Vector2[] GetTrasvSpringCoordinates(int idRow, int idSpring, Objects.Interface I)
        {
            return GetAreaTrasvSpringCoordinates(GetAreaTrasvSpringIntrinsicCoordinates(idRow, idSpring, I), I);
        }

        /// <summary>
        /// Maps all four intrinsic corners; vert must hold at least four points.
        /// </summary>
        private static Vector2[] GetAreaTrasvSpringCoordinates(Vector2[] vert, Objects.Interface I)
        {
            var result = new Vector2[4];
            for (var i = 0; i < 4; i++)
            {
                result[i] = GetAreaTrasvSpringCoordinate(i, vert, I);
            }

            return result;
        }

        private static Vector2 GetAreaTrasvSpringCoordinate(int t, Vector2[] vert, Objects.Interface I)
        {
            // Bilinear shape functions over the square [-1, 1]: (-1, -1) returns VInt2D[0] and (0,
            // 0) returns the mean of all four corners.
            return I.VInt2D[0] * ((1 - vert[t].X) * (1 - vert[t].Y)) / 4 + I.VInt2D[1] * ((1 + vert[t].X) * (1 - vert[t].Y)) / 4 + I.VInt2D[2] * ((1 + vert[t].X) * (1 + vert[t].Y)) / 4 + I.VInt2D[3] * ((1 - vert[t].X) * (1 + vert[t].Y)) / 4;
        }

        /// <summary>
        /// Gives the four intrinsic corners of spring p's cell; responses not listed return four
        /// zero points.
        /// </summary>
        private static Vector2[] GetAreaTrasvSpringIntrinsicCoordinates(int p, Objects.Interface I, ResponseTypeEnum response)
        {
            var result = new Vector2[4];
            int idRow, index;
            switch (response)
            {
                case ResponseTypeEnum.InterfaceTransversal1:
                case ResponseTypeEnum.InterfaceTransversal2:
                case ResponseTypeEnum.WMax:
                case ResponseTypeEnum.THMax:
                    // Flat index to 1-based row and column: with Ncol = 3, p = 4 gives row 2 and
                    // column 2.
                    idRow = p / I.Ncol + 1;
                    index = p + 1 - ((idRow - 1) * I.Ncol);
                    result = GetAreaTrasvSpringIntrinsicCoordinates(idRow, index, I);
                    break;

                case ResponseTypeEnum.InterfaceSlid:
                case ResponseTypeEnum.VTMax:
                    // The sliding spring covers the whole interface square.
                    result[0] = new Vector2(-1, -1);
                    result[1] = new Vector2(1, -1);
                    result[2] = new Vector2(1, 1);
                    result[3] = new Vector2(-1, 1);
                    break;

                case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                case ResponseTypeEnum.NMax:
                    // Out-of-plane spring 0 covers the left half, from -1 to 0 along X; every
                    // other index covers the right half.
                    if (p == 0)
                    {
                        result[0] = new Vector2(-1, -1);
                        result[1] = new Vector2(0, -1);
                        result[2] = new Vector2(0, 1);
                        result[3] = new Vector2(-1, 1);
                    }
                    else
                    {
                        result[0] = new Vector2(0, -1);
                        result[1] = new Vector2(1, -1);
                        result[2] = new Vector2(1, 1);
                        result[3] = new Vector2(0, 1);
                    }

                    break;
            }

            return result;
        }

        /// <summary>
        /// Cell of a grid of Nrow by Ncol springs in the square [-1, 1], with 1-based row and
        /// column; the float literals keep the divisions from truncating.
        /// </summary>
        private static Vector2[] GetAreaTrasvSpringIntrinsicCoordinates(int idRow, int idSpring, Objects.Interface I)
        {
            var result = new Vector2[4];
            // With Ncol = 4 and column 2 the cell spans X from -0.5 to 0; with Nrow = 2 and row 1
            // it spans Y from -1 to 0.
            result[0].X = (idSpring - 1f) * 2 / I.Ncol - 1;
            result[0].Y = (idRow - 1) * 2f / I.Nrow - 1;
            result[1].X = (idSpring) * 2f / I.Ncol - 1;
            result[1].Y = (idRow - 1f) * 2f / I.Nrow - 1;
            result[2].X = (idSpring) * 2f / I.Ncol - 1;
            result[2].Y = (idRow) * 2f / I.Nrow - 1;
            result[3].X = (idSpring - 1f) * 2 / I.Ncol - 1;
            result[3].Y = (idRow) * 2f / I.Nrow - 1;
            return result;
        }

        /// <summary>
        /// Builds the local forces from the spring force increments dF and subtracts them, through
        /// the afference rows, into the right-hand side of the linear system.
        /// </summary>
        public static void UpdateLoadVector(ref Objects.Interface I, ref LinearSystem A, ref double[] F)
        {
            Objects.Spring myMS;
            var i = 0; // Index of DGDL

            for (i = 0; i < I.DimAffTot; i++)
            {
                F[i] = 0;
            }

            int hCol;
            var Forze = new Vector3();
            Vector3 Momenti;
            CalcolaRisultanti(I, out Forze, out Momenti);

            for (i = 0; i < I.Nrow; i++)
            {
                for (hCol = 0; hCol < I.Ncol; hCol++)
                {
                    // Springs are read through idx in grid order, so Trasv_1 must hold Nrow times
                    // Ncol springs.
                    myMS = I.Trasv_1[I.idx(i, hCol)];

                    // Same split by di, dj and length as in DownLoadSpring, but using dF and
                    // summing over all springs instead of one.
                    if (!I.InterfacciaVincolata())
                    {
                        // FInterface bifrottuale
                        F[3] += myMS.dF * I.Getdj(i, hCol) / I.Length; // Elem 1 (j)
                        F[2] += myMS.dF * I.Getdi(i, hCol) / I.Length; // Elem 2 (i)
                        F[0] += -myMS.dF * I.Getdj(i, hCol) / I.Length;
                        F[1] += -myMS.dF * I.Getdi(i, hCol) / I.Length;
                    }
                    else
                    {
                        // FInterface vincolata
                        F[3] += myMS.dF * I.Getdj(i, hCol) / I.Length; // Elem 1 (j)
                        F[2] += myMS.dF * I.Getdi(i, hCol) / I.Length; // Elem 2 (i)
                        // Restrained case: row 0 takes minus both shares and row 1 half the length
                        // times their difference, accumulated per spring.
                        F[0] += (-myMS.dF * I.Getdi(i, hCol)) / I.Length - (myMS.dF * I.Getdj(i, hCol)) / I.Length;
                        F[1] += .5 * I.Length * (((myMS.dF * I.Getdj(i, hCol)) / I.Length) - ((myMS.dF * I.Getdi(i, hCol)) / I.Length));
                    }

                    // Rows 4 and 5 collect the eccentric increments with opposite signs.
                    F[4] += myMS.dF * I.EccSpring(i, hCol);
                    F[5] += -myMS.dF * I.EccSpring(i, hCol);
                }
            }

            // Only the first sliding spring is read; rows 6 and 7 get its increment with opposite
            // signs.
            myMS = I.Slid[0];
            F[6] += myMS.dF;
            F[7] += -myMS.dF;
            // Out-of-plane increments are spread with weights 3/4 and 1/4; dF values of 4 and 8
            // give F[8] = 5, F[9] = 7, F[10] = -5 and F[11] = -7.
            F[8] += 0.75 * I.SlidOutPlan[0].dF + 0.25 * I.SlidOutPlan[1].dF;
            F[9] += 0.25 * I.SlidOutPlan[0].dF + 0.75 * I.SlidOutPlan[1].dF;
            F[10] -= 0.75 * I.SlidOutPlan[0].dF + 0.25 * I.SlidOutPlan[1].dF;
            F[11] -= 0.25 * I.SlidOutPlan[0].dF + 0.75 * I.SlidOutPlan[1].dF;
            // DownLoad the nodal (unknown) DGDL
            for (i = 0; i < I.DimAffTot; i++)
            {
                for (hCol = 0; hCol < I.Aff[i].N; hCol++)
                {
                    // Each local force enters the system with a minus sign at every gdl of its
                    // afference row, scaled by the row coefficient and with gdl numbers made
                    // zero-based.
                    A.Sumb(I.Aff[i].Read_Gdl(hCol) - 1, -F[i] * I.Aff[i].Read_Alfa(hCol));
                }
            }
        }

        #endregion Methods
    }
}
