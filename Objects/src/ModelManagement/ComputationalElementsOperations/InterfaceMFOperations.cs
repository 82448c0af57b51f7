/*
 * Static operations for an interface element that joins a frame to one neighbouring element. They
 * cover drawing the interface, optionally deformed and coloured per spring, picking it with a ray,
 * and building its afference rows and stiffness mask. They also create its springs from
 * constitutive laws, sum spring forces into resultants and load-vector terms, and commit spring
 * states. Set is where an interface gets its geometry, parent order, springs (through SetSpring),
 * afference sizes and initial status; ComputeAff then fills I.Aff, which ComputeMaskK and
 * UpdateLoadVector read. Drawing and picking move each vertex v, in the interface's local frame,
 * by ModelDrawer.ScaleFactorResponse·(Ui + omega × v), where Ui and omega come from
 * GetDisplacementVectors.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using XNALibrary.Geometry;
using XNALibrary.UIDeviceControl;

namespace ModelManagement.ComputationalElementsOperations
{
    public static class InterfaceMFOperations
    {
        public static float SlidActiveValMin = 0f;
        public static float SlidActiveValMax = 1f;
        /// <summary>
        /// Multiplier of a Coulomb spring's yield displacement Fy_0/K that DrawDisplacements uses
        /// as the reference for plastic slip in the SlidActive view; with the default 10 and Fy_0/K
        /// = 0.002 the reference is 0.02.
        /// </summary>
        public static float SlidActiveUyMax = 10f;

        #region Scopi di visualizzazione modello esterni
        // Scopi di visualizzazione del modello esterni
        public static void Draw(ref GraphicsDevice device, ref Camera Camera, Objects.InterfaceMF I, Color Colore, float Alpha)
        {
            Vector3[] VDraw = I.VInt3D;
            // The same quad is drawn with both vertex orders, so one copy faces the camera from
            // either side of the interface.
            Patch.Draw(VDraw[3], VDraw[2], VDraw[1], VDraw[0], Colore, Alpha);
            Patch.Draw(VDraw[0], VDraw[1], VDraw[2], VDraw[3], Colore, Alpha);
            // Closed black outline through the four corners, drawn after the fills so it stays on
            // top of them.
            Polyline.Draw(ref VDraw, true, Color.Black);
        }

        public static void DrawReferenceSystem(ref Collections Collections, Objects.InterfaceMF i)
        {
            float Scale = 0;
            // Axis length is 20% of the smaller of the length and the largest thickness: Length
            // 1.0 with thicknesses {0.3, 0.5} gives 0.1.
            Scale = (float)Math.Min(i.Length, i.Thickness.Max()) * 0.2f;

            // The axes are shifted along e2 by a fifth of their own length (0.02 for a scale of
            // 0.1), lifting them off the interface plane.
            Vector3 Transp = i.ReferenceSystemE2 * Scale * 0.2f;
            ModelDrawer.DrawReferenceSystem(i.ReferenceSystem, Transp, Scale);
        }
        #endregion

        #region Spostamenti nodali generalizzati
        // Spostamenti nodali generalizzati
        public static void GetDisplacementVectors(Objects.InterfaceMF I, out Vector3 Ui, out Vector3 Uj, out Vector3 omega)
        {
            // Without a status there are no solved displacements, so all three vectors are zero
            // and callers draw the undeformed shape.
            if (I.Status == null)
            {
                Ui = Uj = omega = Vector3.Zero;
                return;
            }

            // Indices into Status.U for each generalized displacement; the six getters decide
            // which solution entries are read.
            var slidIGdl = I.GetSlidingGdl();
            var flexIGdl = I.GetFirstFlexionalGdl();
            var outIGdl = I.GetFirstOutOfPlaneSlidingGdl();
            var flexJGdl = I.GetSecondFlexionalGdl();
            var outJGdl = I.GetSecondOutOfPlaneSlidingGdl();
            var outRotGdl = I.GetOutOfPlaneFlexionalGdl();

            // Both ends share the sliding value in X; Y and Z take the in-plane flexional and
            // out-of-plane sliding values of their own end.
            Ui = new Vector3((float)I.Status.U[slidIGdl], (float)I.Status.U[flexIGdl], (float)I.Status.U[outIGdl]);
            Uj = new Vector3((float)I.Status.U[slidIGdl], (float)I.Status.U[flexJGdl], (float)I.Status.U[outJGdl]);
            // The rotation is a small-rotation vector. X is the out-of-plane rotation value, and Y
            // and Z are end differences divided by Length. Traced through Ui + omega × v for v =
            // (x,0,0), the Y shift is Ui.Y + omega.Z·x. With flexI = 0.001, flexJ = 0.003 and
            // Length 2, omega.Z = 0.001, so a vertex at x = 2 moves 0.003, the J value. Uj itself
            // is not needed for this.
            omega = new Vector3((float)I.Status.U[outRotGdl],
                                (float)((I.Status.U[outIGdl] - I.Status.U[outJGdl]) / (I.Length)),
                                (float)((I.Status.U[flexJGdl] - I.Status.U[flexIGdl]) / (I.Length)));
        }

        /// <summary>
        /// Returns the four corners in global coordinates, moved by the current response. The
        /// ScaleFactorResponse parameter is not read; the scale always comes from
        /// ModelDrawer.ScaleFactorResponse.
        /// </summary>
        internal static Vector3[] DisplacementsCurrent(Objects.InterfaceMF I, float ScaleFactorResponse, bool OnlyDispl = false)
        {
            Vector3 ui, uj, omega;
            Vector3[] VDraw = new Vector3[4];

            // get generalized nodal displacements
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
            {
                // Displacements are read only while a response is shown; otherwise all three
                // vectors stay zero and the corners come back unmoved.
                GetDisplacementVectors(I, out ui, out uj, out omega);
            }
            else
            {
                var zero = Vector3.Zero;
                omega = zero;
                uj = zero;
                ui = zero;
            }

            for (var i = 0; i < 4; i++)
            {
                // With OnlyDispl the array entry keeps its zero start value, so the cross term
                // vanishes and all four entries get the same scaled translation ui before the
                // transform.
                if (!OnlyDispl)
                {
                    // The corners are moved in the interface's local frame because Ui and omega
                    // are expressed there.
                    VDraw[i] = I.ReferenceSystem.GetVector3InLocalReferenceSystem(I.VInt3D[i]);

                }

                if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
                {
                    VDraw[i] = VDraw[i] + ModelDrawer.ScaleFactorResponse *
                    (ui + Vector3.Cross(omega, VDraw[i]));
                };
                // Each corner goes back to global coordinates whether or not it was moved.
                VDraw[i] = I.ReferenceSystem.GetVector3InGlobalReferenceSystem(VDraw[i]);
            }

            return VDraw;
        }
        /// <summary>
        /// Calcolo dello stress interfaccia sui 4 pannelli
        /// </summary>
        /// <param name="I"></param>
        /// <param name="response"></param>
        /// <param name="p"></param>
        /// <param name="Vertici"></param>
        /// <param name="colore"></param>
        /// <param name="sigma"></param>
        public static void GetSpringResponse(Objects.InterfaceMF I, ResponseTypeEnum response, int p, out Vector2[] Vertici, out System.Drawing.Color colore, out double sigma)
        {
            var Colore = Color.Black;
            var ValMax = 1.0;
            var ValMin = -1.0;

            colore = System.Drawing.Color.Blue;
            Vertici = new Vector2[4];
            sigma = 0d;

            // The colour range is the shared Patch map range, so colours match the other elements
            // drawn in the same view.
            ValMax = Patch.MapMaxValue;
            ValMin = Patch.MapMinValue;
            Vector2[] localVert;
            // Spring p of the family chosen by response; its stress is read below.
            var springProperties = I.GetSpringByResponse(response, p);

            //Calcolo dello spostamento del nodo p nel sistema di riferimento locale dell'asta
            localVert = GetAreaTrasvSpringIntrinsicCoordinates(p, I, response);

            for (var i = 0; i < 4; i++)
            {
                // Vertici holds the spring's area in the interface's local 2D coordinates, not in
                // global space.
                Vertici[i] = GetAreaTrasvSpringCoordinate(i, localVert, I);
            }

            // With equal limits there is no range to map a value into, so the neutral zero-value
            // colour is used instead.
            if (ValMax != ValMin)
            {
                switch (response)
                {
                    case ResponseTypeEnum.InterfaceTransversal1:
                    case ResponseTypeEnum.Gmax:
                    case ResponseTypeEnum.InterfaceSlid:
                    case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                        // sigma is read only for these four responses; any other response keeps
                        // sigma at 0 while still mapping it to a colour.
                        sigma = springProperties.GetStress();
                        break;
                }
                Colore = UtilityLibrary.CustomConverter.GetXNAColorFromValue(sigma, ValMax, ValMin, UtilityLibrary.DefaultValues.GetColorModeEnumByResponseTypeEnum(response));
            }
            else
            {
                Colore = UtilityLibrary.DefaultValues.ColorZeroValue;
            }
            // Only R, G and B are copied, so the returned System.Drawing colour is fully opaque.
            colore = System.Drawing.Color.FromArgb(Colore.R, Colore.G, Colore.B);
        }


        /// <summary>
        /// Draws the interface moved by the current response. For per-spring responses each
        /// spring's area is filled in its own colour, and otherwise the whole patch is filled with
        /// Colore. The outline is then drawn on the moved corners: yellow when selected, or red and
        /// thicker when a Coulomb sliding spring shows plastic slip in the SlidActive view.
        /// </summary>
        public static void DrawDisplacements(ref GraphicsDevice device, ref Camera Camera, ref Collections collections, Objects.InterfaceMF I, ResponseTypeEnum response, Color Colore, float Alpha, float Thickness = 0)
        {
            // saveValue marks the per-spring responses: stress values for the three families and
            // phase states for the same three.
            var saveValue = false;
            Vector3 Ui, Uj, omega;
            Vector3[] VDraw = new Vector3[4];

            // get generalized nodal displacements
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
                GetDisplacementVectors(I, out Ui, out Uj, out omega);
            else
                Ui = Uj = omega = Vector3.Zero;

            switch (response)
            {
                case ResponseTypeEnum.InterfaceTransversal1:
                case ResponseTypeEnum.InterfaceSlid:
                case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                case ResponseTypeEnum.InterfaceTransversal1Phase:
                case ResponseTypeEnum.InterfaceSlidPhase:
                case ResponseTypeEnum.InterfaceSlidOutOfPlanPhase:

                    saveValue = true;
                    break;
            }
            if (saveValue)
            {
                Color c = Color.Black;
                int numAreas;
                double ValMax, ValMin, value;
                Vector2[] localVert, springPosGlobal2D = new Vector2[4];
                // Count of springs in the family matching response; each spring gets its own
                // coloured quad in the loop below.
                numAreas = I.GetNumberOfSprings(response);

                // The limits are read once before the loop, so values passed to Patch.SetMapValues
                // during this call only change colours on later draws.
                ValMax = Patch.MapMaxValue;
                ValMin = Patch.MapMinValue;

                for (var k = 0; k < numAreas; k++)
                {
                    //Calcolo dello spostamento del nodo p nel sistema di riferimento locale dell'asta
                    localVert = GetAreaTrasvSpringIntrinsicCoordinates(k, I, response);

                    for (var i = 0; i < 4; i++)
                    {
                        springPosGlobal2D[i] = GetAreaTrasvSpringCoordinate(i, localVert, I);
                        // The 2D local point becomes (X, 0, Y): the interface lies in the local
                        // x–z plane, with local y as its normal.
                        VDraw[i] = new Vector3(springPosGlobal2D[i].X, 0, springPosGlobal2D[i].Y);

                        // Same rigid-body displacement rule as for the whole interface, so the
                        // spring quads move with the outline.
                        VDraw[i] = VDraw[i] + ModelDrawer.ScaleFactorResponse *
                        (Ui + Vector3.Cross(omega, VDraw[i]));

                        VDraw[i] = I.ReferenceSystem.GetVector3InGlobalReferenceSystem(VDraw[i]);
                    }
                    switch (response)
                    {
                        case ResponseTypeEnum.InterfaceTransversal1:
                        case ResponseTypeEnum.InterfaceSlid:
                        case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                            if (ValMax != ValMin)
                            {
                                // Starting at ValMin guarantees value is assigned before use.
                                value = ValMin;
                                switch (response)
                                {
                                    case ResponseTypeEnum.InterfaceTransversal1: value = I.Trasv[k].GetStress(); break;
                                    case ResponseTypeEnum.InterfaceSlid: value = I.Slid[k].GetStress(); break;
                                    case ResponseTypeEnum.InterfaceSlidOutOfPlan: value = I.SlidOutPlan[k].GetStress(); break;
                                }
                                // While ModelDrawer.UpdateLimits is set, each value is passed to
                                // Patch.SetMapValues. Interfaces with a TieBeam parent on either
                                // side are left out of this.
                                if ((ModelDrawer.UpdateLimits) && (I.ParentTypeElement1 != ElementTypeEnum.TieBeam) && (I.ParentTypeElement2 != ElementTypeEnum.TieBeam))
                                    Patch.SetMapValues((float)value);
                                    

                                c = UtilityLibrary.CustomConverter.GetXNAColorFromValue(value, ValMax, ValMin, UtilityLibrary.DefaultValues.GetColorModeEnumByResponseTypeEnum(response));

                            }
                            else {
                                // Equal limits give no usable range, so the configured interface
                                // colour is used.
                                c = ModelDrawer.InterfaceSettings.Color;
                            }
                            break;
                        case ResponseTypeEnum.InterfaceTransversal1Phase:
                            // Phase responses colour each spring by its phase state rather than by
                            // a number, so no limits are involved.
                            c = UtilityLibrary.CustomConverter.GetXNAcolorFromSpringPhaseEnum(I.Trasv[k].Phase, response);
                            break;
                        case ResponseTypeEnum.InterfaceSlidPhase:
                            c = UtilityLibrary.CustomConverter.GetXNAcolorFromSpringPhaseEnum(I.Slid[k].Phase, response);
                            break;
                        case ResponseTypeEnum.InterfaceSlidOutOfPlanPhase:
                            c = UtilityLibrary.CustomConverter.GetXNAcolorFromSpringPhaseEnum(I.SlidOutPlan[k].Phase, response);
                            break;
                        default:
                            c = ModelDrawer.InterfaceSettings.Color;
                            break;
                    }

                    Patch.Draw(VDraw[0], VDraw[1], VDraw[2], VDraw[3], c, Alpha);
                    Patch.Draw(VDraw[3], VDraw[2], VDraw[1], VDraw[0], c, Alpha);
                }

                // The four corners are recomputed for the whole interface; VDraw held the last
                // spring's quad, and the outline below must frame the full interface.
                for (var i = 0; i < 4; i++)
                {
                    VDraw[i] = I.ReferenceSystem.GetVector3InLocalReferenceSystem(I.VInt3D[i]);

                    VDraw[i] = VDraw[i] + ModelDrawer.ScaleFactorResponse *
                    (Ui + Vector3.Cross(omega, VDraw[i]));
                    VDraw[i] = I.ReferenceSystem.GetVector3InGlobalReferenceSystem(VDraw[i]);
                }
            }
            else
            {
                // Non-spring responses draw the whole moved interface as one patch in the caller's
                // colour.
                for (var i = 0; i < 4; i++)
                {
                    VDraw[i] = I.ReferenceSystem.GetVector3InLocalReferenceSystem(I.VInt3D[i]);

                    VDraw[i] = VDraw[i] + ModelDrawer.ScaleFactorResponse *
                    (Ui + Vector3.Cross(omega, VDraw[i]));
                    VDraw[i] = I.ReferenceSystem.GetVector3InGlobalReferenceSystem(VDraw[i]);
                }
                Patch.Draw(VDraw[0], VDraw[1], VDraw[2], VDraw[3], Colore, Alpha);
                Patch.Draw(VDraw[3], VDraw[2], VDraw[1], VDraw[0], Colore, Alpha);
            }

            if (I.Selected)
                Polyline.Draw(ref VDraw, true, Color.Yellow, Thickness);
            else
            {
                Color colore = Color.Black;
                var thick = 0f;
                // In the SlidActive view only the first sliding spring is checked, and only when
                // it is a SpringCoulomb02.
                if ((ModelDrawer.ResponseType == ResponseTypeEnum.SlidActive))
                {
                    if (I.Slid[0] is SpringCoulomb02)
                    {
                        var spring = I.Slid[0] as SpringCoulomb02;

                        switch (spring.Phase)
                        {
                            case PhaseEnum.Elastic:
                            case PhaseEnum.Opened:
                            case PhaseEnum.Closed:
                            case PhaseEnum.Unloading_opened:
                            case PhaseEnum.Unloading_closed:
                                // For these phases the outline keeps the default black,
                                // zero-thickness style.
                                break;
                            default:
                                {
                                    // Ratio of plastic slip to SlidActiveUyMax times the yield
                                    // displacement. With Fy_0 = 10 and K = 1000, Up1 = 0.01; if U
                                    // = 0.015, upVal = 0.005, the reference is 0.1 and val = 0.05.
                                    // Only the sign of val is tested.
                                    var activeMaxVal = SlidActiveUyMax * (float)(spring.Fy_0 / spring.K);
                                    var upVal = GetUpCoulomb(spring);
                                    var val = upVal / activeMaxVal;


                                    if (val > 0)
                                    {
                                        thick = 2;
                                        colore = Color.Red;
                                    }
                                }
                                break;
                        }
                    }
                }
                Polyline.Draw(ref VDraw, true, colore, thick);
            }
        }

        /// <summary>
        /// Plastic slip of a Coulomb spring: the amount by which |U| exceeds the yield displacement
        /// |Fy_0/K|, or 0 while it has not exceeded it. For example, U = -0.015 with Fy_0/K = 0.01
        /// gives 0.005.
        /// </summary>
        private static float GetUpCoulomb(SpringCoulomb02 c)
        {
            var Up1 = c.Fy_0 / c.K;
            if (Math.Abs(c.U) < Math.Abs(Up1)) return 0;

            var ret = Math.Abs(c.U) - Math.Abs(Up1);

            return (float)ret;
        }

        #endregion

        #region Cattura analisi modello esterni
        /// <summary>
        /// Ricerca l'elemento intersecato dal seguente raggio
        /// </summary>
        /// <param name="Collections"></param>
        /// <param name="_camera"></param>
        /// <param name="ray"></param>
        /// <param name="I"></param>
        /// <param name="Distance"></param>
        /// <returns></returns>
        public static bool CatchNearRayIntersected(Collections Collections, Camera _camera, Microsoft.Xna.Framework.Ray ray, out Objects.InterfaceMF I, out float? Distance)
        {
            var ret = false;
            I = null;
            Distance = null;

            // With interfaces hidden globally nothing can be picked, so there is no scan.
            if (!ModelDrawer.InterfaceSettings.IsVisible)
                return ret;

            // The ray is a local copy; normalising its direction keeps the hit distances of all
            // items in the same world length units so they can be compared.
            ray.Direction.Normalize();

            float? distance;
            distance = null;

            float? tmp;
            tmp = null;

            var selectedKey = 0;
            // Keeps the nearest visible hit. On an equal distance the item found first is kept,
            // because only a strictly smaller tmp replaces it.
            foreach (Objects.InterfaceMF item in Collections.InterfacesMF.Collection.Values)
            {
                if (IsVisible(Collections, _camera, item)
                    && IsRayIntersect(Collections, item, ray, out tmp))
                {
                    ret = true;

                    if (distance.HasValue && tmp >= distance)
                        continue;

                    distance = tmp;
                    selectedKey = item.Key;
                }
            }
            if (ret)
            {
                // The winner is looked up again by key after the scan, since only its key and
                // distance are kept during the loop.
                I = Collections.InterfacesMF.Get(selectedKey).GetAs<Objects.InterfaceMF>();
                Distance = distance;
            }

            return ret;
        }

        public static bool IsVisible(Collections Collections, Camera Camera, Objects.InterfaceMF I)
        {
            return IsVisible(Collections, Camera.ViewDirection, I);
        }

        public static bool IsVisible(Collections Collections, ViewDirectionEnum ViewDirection, Objects.InterfaceMF I)
        {
            // An interface must pass both the global interface switch and its own Visible flag.
            var isVisible = ModelDrawer.InterfaceSettings.IsVisible && I.Visible;
            if (isVisible)
            {
                var numRows = I.NodeKeys.Length;
                // In View3D, and in any view ViewDirectionManager does not call 3D, the
                // interface's nodes are checked against the drawing-plane band. Other 3D views
                // skip the check and keep the interface visible.
                if (ViewDirection == ViewDirectionEnum.View3D)
                {
                    var TutteDentro = true;
                    var NDentro = 0;
                    for (var r = 0; r < numRows; r++)
                    {
                        // NDentro counts the nodes that fail the band test, and TutteDentro turns
                        // false at the first such node.
                        if (!DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[I.NodeKeys[r]].Point))
                        {
                            TutteDentro = TutteDentro && false;
                            NDentro += 1;
                        }

                    }
                    // The interface is hidden only when more than one node lies outside the band:
                    // with two nodes, one outside keeps it visible and two outside hide it.
                    if ((!TutteDentro) & (NDentro > 1))
                    {
                        isVisible = false;
                    }
                }
                else
                {
                    if (!ViewDirectionManager.Is3Dview(ViewDirection))
                    {
                        var TutteDentro = true;
                        var NDentro = 0;
                        for (var r = 0; r < numRows; r++)
                        {
                            if (!DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[I.NodeKeys[r]].Point))
                            {
                                TutteDentro = TutteDentro && false;
                                NDentro += 1;
                            }

                        }
                        if ((!TutteDentro) & (NDentro > 1))
                        {
                            isVisible = false;
                        }

                    }
                }
            }
            return isVisible;
        }
        #endregion

        #region IPicking
        /// <summary>
        /// For InterfaceMF a name with exactly three '_'-separated parts selects by parent keys in
        /// either order, so "a_12_7" matches parents 12 and 7 or 7 and 12. Any other name falls
        /// back to a lookup by element key. Other element types give null.
        /// </summary>
        internal static IEnumerable<object> FindElementSelectableByName(IEnumerable<Element> elements, ElementTypeEnum TypeElem, string name)
        {
            switch (TypeElem)
            {
                case ElementTypeEnum.InterfaceMF:

                    string[] nameSplitted;
                    nameSplitted = name.Split('_');

                    if (nameSplitted.Length == 3)
                        return elements.Cast<Objects.InterfaceMF>().Where(x => (x.ParentElementKey1.ToString().Equals(nameSplitted[1]) && x.ParentElementKey2.ToString().Equals(nameSplitted[2])) || (x.ParentElementKey2.ToString().Equals(nameSplitted[1]) && x.ParentElementKey1.ToString().Equals(nameSplitted[2]))).Select(x => x as object).AsParallel();
                    else
                        return ModelOperations.FindElementSelectableByElementKey(elements, name);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Tests the ray against the interface as it is drawn: moved by the response when one is
        /// shown, or at its stored corners otherwise, so picks match what is on screen.
        /// </summary>
        private static bool IsRayIntersect(Collections Collections, Objects.InterfaceMF I, Microsoft.Xna.Framework.Ray ray, out float? Distance)
        {
            var ret = false;
            Distance = null;
            float? distance;
            distance = null;
            Vector3[] VDraw = new Vector3[4];

            // get generalized nodal displacements
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
            {
                Vector3 Ui, Uj, omega;
                GetDisplacementVectors(I, out Ui, out Uj, out omega);

                for (var i = 0; i < 4; i++)
                {
                    VDraw[i] = I.ReferenceSystem.GetVector3InLocalReferenceSystem(I.VInt3D[i]);
                    VDraw[i] = VDraw[i] + ModelDrawer.ScaleFactorResponse *
                    (Ui + Vector3.Cross(omega, VDraw[i]));
                    VDraw[i] = I.ReferenceSystem.GetVector3InGlobalReferenceSystem(VDraw[i]);
                }
            }
            else
            {
                // Without a response the stored corner array is used directly; it is only read
                // here, so it stays unchanged.
                VDraw = I.VInt3D;
            }

            // calcolo dell'intersezione del raggio col pannello
            Microsoft.Xna.Framework.Vector3 vert0 = VDraw[0];
            Microsoft.Xna.Framework.Vector3 vert1 = VDraw[1];
            Microsoft.Xna.Framework.Vector3 vert2 = VDraw[2];
            Microsoft.Xna.Framework.Vector3 vert3 = VDraw[3];
            // RayIntersectsPatch writes the hit distance into distance;
            // ModelOperations.CheckDistance then decides what goes into Distance, and a hit is
            // reported exactly when Distance ends up with a value.
            XNALibrary.Geometry.PickingEngine.RayIntersectsPatch(ref ray, ref vert0, ref vert1, ref vert2, ref vert3, ref distance);
            ModelOperations.CheckDistance(ref Distance, distance);
            if (Distance.HasValue)
                ret = true;

            return ret;
        }


        #endregion

        #region IO forze /  rapporti di calcolo
        internal static void GetForces(Collections coll, List<Element> elements, int AnalysisKey, int Combination, int Step, double[] coeff, out double[] values)
        {
            values = null;
        }


        #endregion

        #region Calcoli strutturali

        /// <summary>
        /// Fills I.Aff from the first parent that is not a Frame, checking slot 0 and then slot 1.
        /// If both parents are Frames, Aff is only initialised. Every overload shown returns 0, so
        /// the result is 0.
        /// </summary>
        public static int ComputeAff(Collections Collections, Objects.InterfaceMF I, int gdl)
        {
            Element e1 = null;
            if (I.ParentTypeElement[0] != ElementTypeEnum.Frame)
            {
                e1 = Collections.TryGetElement(I.ParentElementKey[0], I.ParentTypeElement[0]);
            }
            else
                if (I.ParentTypeElement[1] != ElementTypeEnum.Frame)
            {
                e1 = Collections.TryGetElement(I.ParentElementKey[1], I.ParentTypeElement[1]);
            }

            var myNode1 = Collections.Nodes.Get(I.NodeKeys[0]).GetAs<Objects.Node>();
            var myNode2 = Collections.Nodes.Get(I.NodeKeys[1]).GetAs<Objects.Node>();
            var ret = 0;
            // Aff is reinitialised before any overload writes slots, so a repeated call does not
            // stack terms onto old ones.
            MatrixManager.AfferenceMatrix.Init(I.Aff, I.DimAffTot);
            if (e1 != null)
            {
                switch (e1.TypeElem)
                {
                    case ElementTypeEnum.Quad:
                        ret += ComputeAff(Collections, I, gdl, e1.GetAs<Objects.Quad>(), myNode1, myNode2);
                        break;
                    case ElementTypeEnum.Vertex:
                        ret += ComputeAff(Collections, I, gdl, e1.GetAs<Objects.Vertex>(), myNode1, myNode2);
                        break;
                    case ElementTypeEnum.Solid:
                        ret += ComputeAff(Collections, I, gdl, e1.GetAs<Objects.Solid>(), myNode1, myNode2);
                        break;
                    case ElementTypeEnum.Restraint:
                        ret += ComputeAff(I, gdl, e1.GetAs<Objects.Restraint>());
                        break;
                }
            }

            // F is rebuilt with the afference size after the slots are filled, so each call starts
            // from a fresh force vector.
            I.F = new MatrixManager.Vector(I.GetDimAffTot());

            return ret;
        }

        /// <summary>
        /// Quad parent: fixed slots 0–5 are used whatever side the quad is on. The last argument of
        /// PointAfference selects which component at a node is mapped into a slot.
        /// </summary>
        private static int ComputeAff(Collections Collections, Objects.InterfaceMF I, int gdl, Quad q, Node myNode1, Node myNode2)
        {
            var ret = 0;
            int iGdlSliding, iGdlFlexOutOfPlane, iGdlRotOutOfPlane, iGdlFlexInPlane;
            var indIGdlSlidInPlane = new int[2];

            iGdlSliding = 0;
            iGdlFlexInPlane = 1;
            iGdlFlexOutOfPlane = 2;
            iGdlRotOutOfPlane = 3;
            indIGdlSlidInPlane[0] = 4;
            indIGdlSlidInPlane[1] = 5;


            var q1 = q.PointAfference(myNode1.Point, I, 2);
            var q2 = q.PointAfference(myNode2.Point, I, 2);
            var q3 = q.PointAfference(myNode2.Point, I, 1);
            // Each SetThrough writes a slot as q1, q2 or q3 expressed through the quad's own
            // afference rows.
            I.Aff[iGdlSliding].SetThrough(q.Aff, q1, 1);
            I.Aff[iGdlFlexInPlane].SetThrough(q.Aff, q2, 1);
            I.Aff[iGdlRotOutOfPlane].SetThrough(q.Aff, q3, 1);

            // The slot gets the first term of q.Aff[3], [4] and [5], weighted by e1.X, e1.Y and
            // e1.Z, which is a dot product with the interface axis. Components below 0.0001 are
            // skipped, so e1 = (1,0,0) adds only q.Aff[3] with weight 1.
            if (Math.Abs(I.ReferenceSystem.e1.X) > 0.0001)
            {
                I.Aff[iGdlFlexOutOfPlane].Add_Gdl(q.Aff[3].Read_Gdl(0));
                I.Aff[iGdlFlexOutOfPlane].Add_Alfa(I.ReferenceSystem.e1.X);
            }
            if (Math.Abs(I.ReferenceSystem.e1.Y) > 0.0001)
            {
                I.Aff[iGdlFlexOutOfPlane].Add_Gdl(q.Aff[4].Read_Gdl(0));
                I.Aff[iGdlFlexOutOfPlane].Add_Alfa(I.ReferenceSystem.e1.Y);
            }
            if (Math.Abs(I.ReferenceSystem.e1.Z) > 0.0001)
            {
                I.Aff[iGdlFlexOutOfPlane].Add_Gdl(q.Aff[5].Read_Gdl(0));
                I.Aff[iGdlFlexOutOfPlane].Add_Alfa(I.ReferenceSystem.e1.Z);
            }

            q3 = q.PointAfference(myNode1.Point, I, 3);
            I.Aff[indIGdlSlidInPlane[0]].SetThrough(q.Aff, q3, 1);
            q3 = q.PointAfference(myNode2.Point, I, 3);
            I.Aff[indIGdlSlidInPlane[1]].SetThrough(q.Aff, q3, 1);

            return ret;
        }

        private static void ComputeAffOutPlaneRotGdl()
        {
        }

        /// <summary>
        /// Vertex parent: the slot layout depends on the side. With F = GetFlexionalGdl() and S =
        /// GetSlidingInplaneGdl(), parent 1 uses slots 0, 1, 4, F, F+S and F+S+1, and the other
        /// side uses 3, 2, 5, F+1, F+S+2 and F+S+3.
        /// </summary>
        private static int ComputeAff(Collections Collections, Objects.InterfaceMF I, int gdl, Vertex v, Node myNode1, Node myNode2)
        {
            var ret = 0;
            int iGdlSliding, iGdlFlexInPlane, iGdlRotOutOfPlane, gdlFlexInPlane;
            var iGdlSlidInPlane = new int[2];

            MatrixManager.AfferenceMatrix matrix1 = new MatrixManager.AfferenceMatrix();
            MatrixManager.AfferenceMatrix matrix2 = new MatrixManager.AfferenceMatrix();
            MatrixManager.AfferenceMatrix matrix3 = new MatrixManager.AfferenceMatrix();

            if ((I.ParentElementKey1 == v.Key && I.ParentTypeElement1 == v.TypeElem ? 0 : 1) == 0)
            {
                iGdlSliding = 0;
                iGdlFlexInPlane = 1;
                iGdlRotOutOfPlane = 4;
                gdlFlexInPlane = Objects.InterfaceMF.GetFlexionalGdl();
                iGdlSlidInPlane[0] = Objects.InterfaceMF.GetFlexionalGdl()
                                     + Objects.InterfaceMF.GetSlidingInplaneGdl();

                iGdlSlidInPlane[1] = Objects.InterfaceMF.GetFlexionalGdl()
                                     + Objects.InterfaceMF.GetSlidingInplaneGdl() + 1;

            }
            else
            {
                iGdlSliding = 3;
                iGdlFlexInPlane = 2;
                iGdlRotOutOfPlane = 5;
                gdlFlexInPlane = Objects.InterfaceMF.GetFlexionalGdl() + 1;
                iGdlSlidInPlane[0] = Objects.InterfaceMF.GetFlexionalGdl()
                                     + Objects.InterfaceMF.GetSlidingInplaneGdl() + 2;

                iGdlSlidInPlane[1] = Objects.InterfaceMF.GetFlexionalGdl()
                                     + Objects.InterfaceMF.GetSlidingInplaneGdl() + 3;
            }

            // matrix3 first holds the mode-1 mapping at node 2. It is overwritten by the mode-3
            // mappings further down, so each SetThrough must run before matrix3 is refilled.
            v.PointAfference(myNode1, ref matrix1, I, 2);
            v.PointAfference(myNode2, ref matrix2, I, 2);
            v.PointAfference(myNode2, ref matrix3, I, 1);
            I.Aff[iGdlSliding].SetThrough(v.Aff, matrix1, 1);
            I.Aff[iGdlFlexInPlane].SetThrough(v.Aff, matrix2, 1);
            I.Aff[gdlFlexInPlane].SetThrough(v.Aff, matrix3, 1);

            // Same weighting by the components of e1 as for a quad, here into the side's own
            // rotation slot.
            if (Math.Abs(I.ReferenceSystem.e1.X) > 0.0001)
            {
                I.Aff[iGdlRotOutOfPlane].Add_Gdl(v.Aff[3].Read_Gdl(0));
                I.Aff[iGdlRotOutOfPlane].Add_Alfa(I.ReferenceSystem.e1.X);
            }
            if (Math.Abs(I.ReferenceSystem.e1.Y) > 0.0001)
            {
                I.Aff[iGdlRotOutOfPlane].Add_Gdl(v.Aff[4].Read_Gdl(0));
                I.Aff[iGdlRotOutOfPlane].Add_Alfa(I.ReferenceSystem.e1.Y);
            }
            if (Math.Abs(I.ReferenceSystem.e1.Z) > 0.0001)
            {
                I.Aff[iGdlRotOutOfPlane].Add_Gdl(v.Aff[5].Read_Gdl(0));
                I.Aff[iGdlRotOutOfPlane].Add_Alfa(I.ReferenceSystem.e1.Z);
            }
            v.PointAfference(myNode1, ref matrix3, I, 3);
            I.Aff[iGdlSlidInPlane[0]].SetThrough(v.Aff, matrix3, 1);
            v.PointAfference(myNode2, ref matrix3, I, 3);
            I.Aff[iGdlSlidInPlane[1]].SetThrough(v.Aff, matrix3, 1);

            return ret;
        }

        /// <summary>
        /// Solid parent: same slot layout as for a vertex, chosen by whether the solid is parent 1.
        /// The out-of-plane rotation slot is built by chaining matrix3 through the solid's rows
        /// rather than from e1.
        /// </summary>
        private static int ComputeAff(
            Collections Collections,
            Objects.InterfaceMF I,
            int gdl,
            Solid s,
            Node myNode1,
            Node myNode2)
        {
            var ret = 0;
            int iGdlSliding, iGdlFlexOutOfPlane, iGdlRotOutOfPlane, iGdlFlexInPlane;
            var indIGdlSlidInPlane = new int[2];

            MatrixManager.AfferenceMatrix matrix1 = new MatrixManager.AfferenceMatrix();
            MatrixManager.AfferenceMatrix matrix2 = new MatrixManager.AfferenceMatrix();
            MatrixManager.AfferenceMatrix matrix3 = new MatrixManager.AfferenceMatrix();

            if ((I.ParentElementKey1 == s.Key && I.ParentTypeElement1 == s.TypeElem ? 0 : 1) == 0)
            {
                iGdlSliding = 0;
                iGdlFlexInPlane = 1;
                iGdlRotOutOfPlane = 4;
                iGdlFlexOutOfPlane = Objects.InterfaceMF.GetFlexionalGdl();
                indIGdlSlidInPlane[0] = Objects.InterfaceMF.GetFlexionalGdl()
                                        + Objects.InterfaceMF.GetSlidingInplaneGdl();
                indIGdlSlidInPlane[1] = Objects.InterfaceMF.GetFlexionalGdl()
                                        + Objects.InterfaceMF.GetSlidingInplaneGdl() + 1;

            }
            else
            {
                iGdlSliding = 3;
                iGdlFlexInPlane = 2;
                iGdlRotOutOfPlane = 5;
                iGdlFlexOutOfPlane = Objects.InterfaceMF.GetFlexionalGdl() + 1;
                indIGdlSlidInPlane[0] = Objects.InterfaceMF.GetFlexionalGdl()
                                        + Objects.InterfaceMF.GetSlidingInplaneGdl() + 2;
                indIGdlSlidInPlane[1] = Objects.InterfaceMF.GetFlexionalGdl()
                                        + Objects.InterfaceMF.GetSlidingInplaneGdl() + 3;
            }

            SolidOperations.PointAfference(s, myNode1, ref matrix1, I, 2);
            SolidOperations.PointAfference(s, myNode2, ref matrix2, I, 2);
            SolidOperations.PointAfference(s, myNode2, ref matrix3, I, 1);
            I.Aff[iGdlSliding].SetThrough(s.Aff, matrix1, 1);
            I.Aff[iGdlFlexInPlane].SetThrough(s.Aff, matrix2, 1);
            I.Aff[iGdlFlexOutOfPlane].SetThrough(s.Aff, matrix3, 1);

            //vincoli rigidi
            //scorrimento trasversale applicato all'asta = rotazione gdl[3], rotazione asta = scorrimento gdl[1]

            for (var i = 0; i < matrix3.N; i++)
            {
                // Only matrix3 terms with a dof number of at most 3 are chained: dof g is replaced
                // by every term of s.Aff[g + 2], each weighted by the product of the two alphas. A
                // term with dof 2 and alpha 0.5, against an s.Aff[4] holding one term with alpha
                // 2, adds that term with alpha 1.
                if (matrix3.Read_Gdl(i) <= 3)
                {
                    for (var j = 0; j < s.Aff[matrix3.Read_Gdl(i) + 3 - 1].N; j++)
                    {
                        I.Aff[iGdlRotOutOfPlane].Add_Gdl(s.Aff[matrix3.Read_Gdl(i) + 3 - 1].Read_Gdl(j));
                        I.Aff[iGdlRotOutOfPlane].Add_Alfa(matrix3.Read_Alfa(i)
                                                          * s.Aff[matrix3.Read_Gdl(i) + 3 - 1].Read_Alfa(j));
                    }
                }
            }

            // matrix3 is reused only after the chaining loop has finished reading it.
            SolidOperations.PointAfference(s, myNode1, ref matrix3, I, 3);
            I.Aff[indIGdlSlidInPlane[0]].SetThrough(s.Aff, matrix3, 1);
            SolidOperations.PointAfference(s, myNode2, ref matrix3, I, 3);
            I.Aff[indIGdlSlidInPlane[1]].SetThrough(s.Aff, matrix3, 1);

            return ret;
        }


        /// <summary>
        /// Restraint parent. A restraint found as the second parent is logged as an error, but the
        /// mapping still runs.
        /// </summary>
        private static int ComputeAff(Objects.InterfaceMF I, int gdl, Restraint r)
        {
            if ((I.ParentElementKey1 == r.Key && I.ParentTypeElement1 == r.TypeElem ? 0 : 1) == 1)
            {
                EventLoggerAndDebug.Logger.Log("InterfaceMF with restraint as second element!", EventLoggerAndDebug.DebugLevel.Errors);
            }

            double angle1 = Math.Sign(I.ReferenceSystemE1.X * r.ReferenceSystemE1.X + I.ReferenceSystemE1.Y * r.ReferenceSystemE1.Y + I.ReferenceSystemE1.Z * r.ReferenceSystemE1.Z);
            double angle2 = Math.Sign(I.ReferenceSystemE2.X * r.ReferenceSystemE2.X + I.ReferenceSystemE2.Y * r.ReferenceSystemE2.Y + I.ReferenceSystemE2.Z * r.ReferenceSystemE2.Z);
            double angle3 = Math.Sign(I.ReferenceSystemE3.X * r.ReferenceSystemE3.X + I.ReferenceSystemE3.Y * r.ReferenceSystemE3.Y + I.ReferenceSystemE3.Z * r.ReferenceSystemE3.Z);

            angle1 = 1;
            angle2 = 1;
            angle3 = 1;
            // Each restraint row j with at least one term passes only its first term into a fixed
            // slot: j = 0, 1, 2, 3, 4, 5 go to slots 6, 0, 8, 4, 9 and 1. Rows without terms leave
            // their slot untouched.
            for (var j = 0; j < 6; j++)
            {
                if (r.Aff[j].N > 0)
                {
                    switch (j)
                    {
                        case 0:
                            I.Aff[6].Add_Gdl(r.Aff[j].Read_Gdl(0));
                            I.Aff[6].Add_Alfa(r.Aff[j].Read_Alfa(0) * angle1);
                            break;
                        case 1:
                            I.Aff[0].Add_Gdl(r.Aff[j].Read_Gdl(0));
                            I.Aff[0].Add_Alfa(r.Aff[j].Read_Alfa(0) * angle2);
                            break;
                        case 2:
                            I.Aff[8].Add_Gdl(r.Aff[j].Read_Gdl(0));
                            I.Aff[8].Add_Alfa(r.Aff[j].Read_Alfa(0) * angle3);
                            break;
                        case 3:
                            I.Aff[4].Add_Gdl(r.Aff[j].Read_Gdl(0));
                            I.Aff[4].Add_Alfa(r.Aff[j].Read_Alfa(0) * angle1);
                            break;
                        case 4:
                            I.Aff[9].Add_Gdl(r.Aff[j].Read_Gdl(0));
                            I.Aff[9].Add_Alfa(r.Aff[j].Read_Alfa(0) * angle2);
                            break;
                        case 5:
                            I.Aff[1].Add_Gdl(r.Aff[j].Read_Gdl(0));
                            I.Aff[1].Add_Alfa(r.Aff[j].Read_Alfa(0) * angle3);
                            break;
                    }
                }

            }
            return 0;

        }


        /// <summary>
        /// Marks the stiffness-mask entries this interface reaches. Slots are grouped into three
        /// blocks — flexional [0, F), in-plane sliding [F, F+S) and the rest up to DimAffTot — and
        /// pairs are taken only within a block. For each slot pair with col ≥ row, every global dof
        /// of one slot is paired with every dof of the other.
        /// </summary>
        public static void ComputeMaskK(MatrixManager.MaskMatrix MaskK, Objects.InterfaceMF I)
        {

            int NAffTot = I.DimAffTot;
            int Nfless = Objects.InterfaceMF.GetFlexionalGdl();
            int Nsliding = Objects.InterfaceMF.GetSlidingInplaneGdl();

            // Entità flessione e tagli
            for (var indMaskGdlRow = 0; indMaskGdlRow < Nfless; indMaskGdlRow++)
            {
                for (var indMaskGdlCol = indMaskGdlRow; indMaskGdlCol < Nfless; indMaskGdlCol++)
                {
                    if ((I.Aff[indMaskGdlRow].N > 0) && (I.Aff[indMaskGdlCol].N > 0))
                    {
                        for (var NtermAffRow = 0; NtermAffRow < I.Aff[indMaskGdlRow].N; NtermAffRow++)
                        {
                            for (var NtermAffCol = 0; NtermAffCol < I.Aff[indMaskGdlCol].N; NtermAffCol++)
                            {
                                // Dof numbers in Aff are 1-based and the mask is 0-based. If slot
                                // 0 holds dofs {5, 9} and slot 1 holds {12}, the pair (0,1) marks
                                // (4,11) and (8,11), and the pair (0,0) marks (4,4), (4,8), (8,4)
                                // and (8,8).
                                var indMaskGdlRowAff = I.Aff[indMaskGdlRow].Read_Gdl(NtermAffRow) - 1;
                                var indMaskGdlColAff = I.Aff[indMaskGdlCol].Read_Gdl(NtermAffCol) - 1;
                                MaskK.Set(indMaskGdlRowAff, indMaskGdlColAff);
                            }
                        }
                    }
                }
            }

            // Entità: Sliding
            for (var indMaskGdlRow = Nfless; indMaskGdlRow < Nfless + Nsliding; indMaskGdlRow++)
            {
                for (var indMaskGdlCol = indMaskGdlRow; indMaskGdlCol < Nfless + Nsliding; indMaskGdlCol++)
                {
                    if ((I.Aff[indMaskGdlRow].N > 0) && (I.Aff[indMaskGdlCol].N > 0))
                    {
                        for (var NtermAffRow = 0; NtermAffRow < I.Aff[indMaskGdlRow].N; NtermAffRow++)
                        {
                            for (var NtermAffCol = 0; NtermAffCol < I.Aff[indMaskGdlCol].N; NtermAffCol++)
                            {
                                var indMaskGdlRowAff = I.Aff[indMaskGdlRow].Read_Gdl(NtermAffRow) - 1;
                                var indMaskGdlColAff = I.Aff[indMaskGdlCol].Read_Gdl(NtermAffCol) - 1;
                                MaskK.Set(indMaskGdlRowAff, indMaskGdlColAff);
                            }
                        }
                    }
                }
            }

            // Entità: Sliding out of plane e rotazioni

            for (var indMaskGdlRow = Nfless + Nsliding; indMaskGdlRow < NAffTot; indMaskGdlRow++)
            {
                // This block has no N > 0 guard, but an empty slot already makes its inner loops
                // run zero times.
                for (var indMaskGdlCol = indMaskGdlRow; indMaskGdlCol < NAffTot; indMaskGdlCol++)
                {
                    // Relative displacement of superior normal springs with respect to inferior normal springs

                    for (var NtermAffRow = 0; NtermAffRow < I.Aff[indMaskGdlRow].N; NtermAffRow++)
                    {
                        for (var NtermAffCol = 0; NtermAffCol < I.Aff[indMaskGdlCol].N; NtermAffCol++)
                        {
                            var indMaskGdlRowAff = I.Aff[indMaskGdlRow].Read_Gdl(NtermAffRow) - 1;
                            var indMaskGdlColAff = I.Aff[indMaskGdlCol].Read_Gdl(NtermAffCol) - 1;
                            MaskK.Set(indMaskGdlRowAff, indMaskGdlColAff);
                        }
                    }


                }
            }
        }

        /// <summary>
        /// Resultant force and moment of all springs, in the interface's local axes; the three
        /// families are summed into the same two vectors.
        /// </summary>
        public static void CalcolaRisultanti(Objects.InterfaceMF I, out Vector3 Forze, out Vector3 Momenti)
        {
            Forze = default(Vector3);
            Momenti = default(Vector3);

            CalcolaRisultanti(I, ResponseTypeEnum.InterfaceTransversal1, ref Forze, ref Momenti);
            CalcolaRisultanti(I, ResponseTypeEnum.InterfaceSlid, ref Forze, ref Momenti);
            CalcolaRisultanti(I, ResponseTypeEnum.InterfaceSlidOutOfPlan, ref Forze, ref Momenti);
        }

        /// <summary>
        /// Adds one spring family's forces and moments to Forze and Momenti without clearing them
        /// first, so callers must start from zero. A response outside the three families adds
        /// nothing.
        /// </summary>
        public static void CalcolaRisultanti(Objects.InterfaceMF I, ResponseTypeEnum response, ref Vector3 Forze, ref Vector3 Momenti)
        {
            Objects.ReferenceSystem ReferenceS = new Objects.ReferenceSystem();

            // Positions are converted into ReferenceS, whose origin is set at (Length/2, 0, 0), so
            // moment arms are taken about that point.
            ReferenceS.Origin = new Vector3((float)I.Length / 2, 0, 0);
            Vector2 pos2D;
            Vector3 pos3D;
            int m;
            switch (response)
            {
                case ResponseTypeEnum.InterfaceTransversal1:
                    m = 0;
                    // A missing spring list counts as zero springs instead of failing.
                    if (I.Trasv != null) m = I.Trasv.Count;
                    break;
                case ResponseTypeEnum.InterfaceSlid:
                    m = 0;
                    if (I.Slid != null) m = I.Slid.Count;
                    break;
                case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                    m = 0;
                    if (I.SlidOutPlan != null) m = I.SlidOutPlan.Count;
                    break;
                default:
                    m = 0;
                    break;
            }

            pos3D = new Vector3();
            for (var i = 0; i < m; i++)
            {
                //Calcolo dello spostamento del nodo p nel sistema di riferimento locale dell'asta
                var localVert = GetAreaTrasvSpringIntrinsicCoordinates(i, I, response);

                // The transversal spring acts at the centroid of its four corners: their average
                // after conversion into ReferenceS.
                if (response == ResponseTypeEnum.InterfaceTransversal1 || response == ResponseTypeEnum.Gmax)
                {
                    pos3D.X = 0;
                    pos3D.Y = 0;
                    pos3D.Z = 0;

                    for (var j = 0; j < 4; j++)
                    {
                        pos2D = GetAreaTrasvSpringCoordinate(j, localVert, I);
                        pos3D = pos3D + ReferenceS.GetVector3InLocalReferenceSystem(new Vector3(pos2D, 0));
                    }
                    pos3D = pos3D / 4;

                }
                else
                    if (response == ResponseTypeEnum.InterfaceSlidOutOfPlan)
                {
                    if (i == 0)
                        pos3D.X = (float)I.Length / 2;
                    if (i == 1)
                        pos3D.X = -(float)I.Length / 2;

                }

                var val = 0f;
                switch (response)
                {
                    case ResponseTypeEnum.InterfaceTransversal1:
                        // Transversal force acts along Y. With F = 100 at x = 0.5 and y = 0.1,
                        // Momenti.Z gains 50 and Momenti.X gains 10.
                        val = Convert.ToSingle(I.Trasv[i].F);
                        Forze.Y += val;

                        Momenti.Z += (val * pos3D.X);
                        Momenti.X += (val * pos3D.Y);

                        break;

                    case ResponseTypeEnum.InterfaceSlid:
                        // Sliding forces enter with opposite sign, along X for in-plane springs
                        // and Z for out-of-plane ones.
                        val = -Convert.ToSingle(I.Slid[i].F);
                        Forze.X += val;
                        break;

                    case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                        val = -Convert.ToSingle(I.SlidOutPlan[i].F);
                        Forze.Z += val;
                        Momenti.Y += (val * pos3D.X);

                        break;
                }

            }
        }



        /// <summary>
        /// Builds a new interface between frame f1 and element e2 along the edge from n1 to n2,
        /// with NodeList as its four corners. The steps run in this order: laws, node order and
        /// frame, thickness and length, parent order, springs, afference sizes, key and status, and
        /// registration on e2. Later steps read values set by earlier ones.
        /// </summary>
        public static void Set(ref Objects.InterfaceMF I,
            Collections Collections,
            int n1Key,
            int n2Key,
            int MaterialKey,
            Objects.Frame f1,
            Element e2,
            List<Vector3> NodeList, int indFace)
        {
            var n1 = Collections.Nodes.Get(n1Key).GetAs<Objects.Node>();
            var n2 = Collections.Nodes.Get(n2Key).GetAs<Objects.Node>();

            // Dichiarazione dei parametri
            SortedList<int, Objects.ConstitutiveLaw.ConstitutiveLawBase> law = new SortedList<int, Objects.ConstitutiveLaw.ConstitutiveLawBase>();
            int j = 0;

            // Every law of MaterialKey is cloned and stored under consecutive keys 0, 1, …, in
            // collection order. SetSpring reads keys 0 to 5 by position, so this order fixes which
            // law feeds which spring family.
            foreach (var l in Collections.ConstitutiveLaws)
            {
                if (l.MaterialKey == MaterialKey)
                {
                    var tmpLaw = ObjectCopier.Clone(l);
                    law.Add(j, tmpLaw);
                    j++;
                }

                //IF an interface contains constitutive models with key negative should be added to the end of
                //list of springs constitutive models to be able to manage tie beam in the analysis process
                if (e2.TypeElem == ElementTypeEnum.Restraint &&
                    l.MaterialKey < 0)
                {
                    for (var k = 0; k < 6; k++)
                    {

                        var tmpLaw = ObjectCopier.Clone(l);
                        law.Add(j, tmpLaw);
                        j++;
                    }
                }

                if (e2.TypeElem == ElementTypeEnum.Solid &&
                    l.MaterialKey < 0)
                {
                    for (var k = 0; k < 6; k++)
                    {

                        var tmpLaw = ObjectCopier.Clone(l);
                        law.Add(j, tmpLaw);
                        j++;
                    }
                }
            }

            // Reference point: the first node of the frame. The edge node nearer to it becomes
            // NodeKeys[0] and the origin of the interface frame; on a tie n2 comes first.
            Vector3 Baricentro = Collections.Nodes.Get(f1.NodeKey1).GetAs<Objects.Node>().Point;
            var distanza1 = Vector3.Distance(n1.Point, Baricentro);
            var distanza2 = Vector3.Distance(n2.Point, Baricentro);

            if (distanza1 < distanza2)
            {
                I.NodeKeys[0] = n1.Key;
                I.NodeKeys[1] = n2.Key;
                I.ReferenceSystem.Origin = n1.Point;
            }
            else
            {
                I.NodeKeys[0] = n2.Key;
                I.NodeKeys[1] = n1.Key;
                I.ReferenceSystem.Origin = n2.Point;
            }


            // The interface takes the frame's axes unchanged; only its origin differs.
            I.ReferenceSystem.e1 = f1.ReferenceSystem.e1;
            I.ReferenceSystem.e2 = f1.ReferenceSystem.e2;
            I.ReferenceSystem.e3 = f1.ReferenceSystem.e3;

            Vector3 interfaceLocalReferenceSystemCenteredOnNode;



            if (distanza1 < distanza2)
                interfaceLocalReferenceSystemCenteredOnNode = n1.Point - Baricentro;
            else
                interfaceLocalReferenceSystemCenteredOnNode = n2.Point - Baricentro;

            // H is the offset of the nearer node from the frame's first node, measured along e2.
            // An offset of (0.3, 0.2, 0) with e2 = (0,1,0) gives 0.2.
            I.H = Vector3.Dot(interfaceLocalReferenceSystemCenteredOnNode, I.ReferenceSystemE2);

            I.H = I.H * Operations.sign((float)I.H);

            for (var i = 0; i < 4; i++)
                I.VInt3D[i] = NodeList[i];

            ElementOperation.GetEdgeNormal(Collections, e2, n1, n2);

            Vector3 n1_NodeListJ_SUCC = new Vector3(0, 0, 0);
            Vector3 n2_NodeListJ_SUCC = new Vector3(0, 0, 0);
            bool n1_found = false;
            bool n2_found = false;
            // Each corner edge jj→jj+1, wrapping from 3 back to 0, is tested for alignment with n1
            // and with n2. The matching edge's length becomes that end's thickness, and a later
            // match overwrites an earlier one.
            for (var jj = 0; jj < NodeList.Count; jj++)
            {
                if (Operations.AlignNodes(n1.Point, NodeList[jj], NodeList[jj < 3 ? jj + 1 : 0]) > 0)
                {
                    I.Thickness[0] = Operations.DistanceBetween(NodeList[jj], NodeList[jj < 3 ? jj + 1 : 0]);
                    n1_NodeListJ_SUCC = NodeList[jj] - NodeList[jj < 3 ? jj + 1 : 0];
                    n1_NodeListJ_SUCC.Normalize();
                    n1_found = true;
                }

                if (Operations.AlignNodes(n2.Point, NodeList[jj], NodeList[jj < 3 ? jj + 1 : 0]) > 0)
                {
                    I.Thickness[1] = Operations.DistanceBetween(NodeList[jj], NodeList[jj < 3 ? jj + 1 : 0]);
                    n2_NodeListJ_SUCC = NodeList[jj] - NodeList[jj < 3 ? jj + 1 : 0];
                    n2_NodeListJ_SUCC.Normalize();
                    n2_found = true;
                }
            }

            // A missing match is only logged; the thickness keeps its previous value and the build
            // goes on.
            if (!n1_found) EventLoggerAndDebug.Logger.Log("Error in InterfaceMFOperations>Set: Error in normal[0] not set", EventLoggerAndDebug.DebugLevel.Errors);
            if (!n2_found) EventLoggerAndDebug.Logger.Log("Error in InterfaceMFOperations>Set: Error in normal[1] not set", EventLoggerAndDebug.DebugLevel.Errors);


            var inCorrispondenzaDell_AnCOSNODINTseparasione = n2.Point - n1.Point;
            inCorrispondenzaDell_AnCOSNODINTseparasione.Normalize();

            var Normal0 = Vector3.Cross(inCorrispondenzaDell_AnCOSNODINTseparasione, n1_NodeListJ_SUCC);
            var Normal1 = Vector3.Cross(inCorrispondenzaDell_AnCOSNODINTseparasione, n2_NodeListJ_SUCC);
            if (Vector3.Dot(Normal0, Normal1) < 0)
                n1_NodeListJ_SUCC = n1_NodeListJ_SUCC * -1;

            I.Length = Operations.DistanceBetween(n1.Point, n2.Point);

            // Springs are laid along the length one per frame section gap: 5 sections give 4
            // springs.
            I.Nspring = f1.NSections - 1;

            // The 2D corners are filled only after the corners, axes, origin and Length above are
            // in place.
            for (int i = 0; i < 4; i++)
                I.VInt2D[i] = I.GetVint2D(i);

            var PointSuppNorm = Baricentro - n1.Point;

            // If the frame's first node lies on the +e2 side of n1, e2 becomes parent 0. Otherwise
            // the frame is parent 0 and H changes sign. ComputeAff looks at parent 0 first, so
            // this order decides which element supplies the afference.
            if (Vector3.Dot(I.ReferenceSystem.e2, PointSuppNorm) > 0)
            {
                I.ParentElementKey[0] = e2.Key;
                I.ParentElementKey[1] = f1.Key;

                I.ParentTypeElement[0] = e2.TypeElem;
                I.ParentTypeElement[1] = f1.TypeElem;
            }
            else
            {
                I.ParentElementKey[0] = f1.Key;
                I.ParentElementKey[1] = e2.Key;

                I.ParentTypeElement[0] = f1.TypeElem;
                I.ParentTypeElement[1] = e2.TypeElem;
                I.H = I.H * -1;

            }

            // SetSpring needs Nspring, Length, Thickness, VInt2D and the reference system set
            // above.
            SetSpring(ref I, f1, e2, n1, n2, law, 0, indFace);
            I.DimAff[0] = Objects.InterfaceMF.GetFlexionalGdl();
            I.DimAff[1] = Objects.InterfaceMF.GetSlidingInplaneGdl();
            I.DimAff[2] = Objects.InterfaceMF.GetSlidingOutOfplaneGdl();

            I.DimAffTot = I.DimAff[0] + I.DimAff[1] + I.DimAff[2];
            // Every Aff slot starts null; ComputeAff calls AfferenceMatrix.Init on this list
            // before writing any slot.
            I.Aff = new List<MatrixManager.AfferenceMatrix>(Enumerable.Repeat<MatrixManager.AfferenceMatrix>(null, I.DimAffTot));
            I.Key = Collections.InterfacesMF.newKey;
            I.Name = I.Key.ToString();
            // The status is built only now that the springs exist, and then set to its initial
            // state.
            I.Status = new InterfaceStateMF(I, false);
            I.Status.SetInitial(I);

            // e2 records the interface key against the edge that matches the interface's nodes.
            e2.AssignInterfaceMFAfference(I.Key, e2.FindEdge(I.NodeKeys, NodeList));
        }

        public static InterfaceMF[] GetArrayOfInterfaceMF(Collections Collections, Objects.Frame f)
        {
            // The array has f.NI entries, filled in the order of f.InterfaceKeys. Fewer keys leave
            // trailing nulls, and more keys throw IndexOutOfRangeException.
            var InterfacesMF = new InterfaceMF[f.NI];
            int i = 0;
            foreach (var key in f.InterfaceKeys)
            {
                InterfacesMF[i++] = Collections.InterfacesMF.Get(key).GetAs<Objects.InterfaceMF>();
            }
            return InterfacesMF;
        }

        /// <summary>
        /// Creates the three spring families from the law list. law[0] drives transversal springs,
        /// law[2] in-plane sliding springs and law[4] out-of-plane sliding springs, and each is
        /// paired with the next key for orthotropy. Keys 0 to 5 must all exist, or the SortedList
        /// indexer throws KeyNotFoundException.
        /// </summary>
        public static void SetSpring(
            ref InterfaceMF I,
            Frame f1,
            Element e2,
            Node n1,
            Node n2,
            SortedList<int, Objects.ConstitutiveLaw.ConstitutiveLawBase> law,
            float Zg,
            int indFace)
        {

            float[] Scale = new float[4];
            float[] OpeningTensileAreaProportion = new float[4];

            law[0].PropOrthotropyParameter(e2, I, law[1]);
            law[2].PropOrthotropyParameter(e2, I, law[3]);
            law[4].PropOrthotropyParameter(e2, I, law[5]);




            // Transversal springs form an Nrow × Nspring grid in one list, addressed through
            // I.idx(row, column); the two sliding families have one spring per column.
            I.Trasv = new List<Objects.Spring>(Enumerable.Repeat<Objects.Spring>(null, I.Nspring * I.Nrow));
            I.Slid = new List<Objects.Spring>(Enumerable.Repeat<Objects.Spring>(null, I.Nspring));
            I.SlidOutPlan = new List<Objects.Spring>(Enumerable.Repeat<Objects.Spring>(null, I.Nspring));
            Vector3[] TrasvSpringVertices = new Vector3[4];

            // A separate interface object carries a copy of the geometry that
            // SetInterfaceTrasvSpring reads while setting up each spring.
            var tmpInterface = HiStrA.Plugins.Manager.Interface();

            tmpInterface.Ncol = I.Nspring;
            tmpInterface.Nrow = I.Nrow;

            for (var i = 0; i < 4; i++)
            {
                tmpInterface.VInt2D[i] = I.VInt2D[i];
                tmpInterface.VInt3D[i] = I.VInt3D[i];
            }

            tmpInterface.NodeKey1 = I.NodeKey1;
            tmpInterface.NodeKey2 = I.NodeKey2;
            tmpInterface.ReferenceSystem = I.ReferenceSystem;
            tmpInterface.Thickness[0] = I.Thickness[0];
            tmpInterface.Thickness[1] = I.Thickness[1];
            tmpInterface.Length = I.Length;


            for (var j = 0; j < I.Nspring; j++)
            {
                for (var i = 0; i < I.Nrow; i++)
                {
                    I.Trasv[I.idx(i, j)] = SpringOperations.NewSpring(law[0].Type);
                    I.GetFiberVertexesByPosition(ref TrasvSpringVertices, ref Scale, ref OpeningTensileAreaProportion, j, i);
                    SpringOperations.SetInterfaceTrasvSpring(e2, tmpInterface, TrasvSpringVertices, law[0], I.Trasv[I.idx(i, j)], Zg, indFace);
                    // Area of the grid cell in local 2D; GetAreaSpring takes 1-based row and
                    // column, hence the +1.
                    I.Trasv[I.idx(i, j)].Area = GetAreaSpring(i + 1, j + 1, I);

                    // When the Takeda law uses fracture energy, the softening branch follows from
                    // energy: Ur = 2G/(Fy/Area) and Kt = −Fy/(Ur − Fy/K). With G = 0.1, Fy = 50,
                    // Area = 0.5 and K = 100000 this gives Ur = 0.002 and Kt ≈ −33333.
                    if (I.Trasv[I.idx(i, j)].Type == SpringTypeEnum.Interf_tesi)
                    {
                        double[] G = new double[2];
                        int countG = 0;
                        if (law[0].Type == SpringTypeEnum.Interf_tesi)
                        {
                            if (((Objects.ConstitutiveLaw.ConstitutiveLawElastoPlasticTakeda)law[0]).FractureEnergy)
                            {
                                G[0] += ((Objects.ConstitutiveLaw.ConstitutiveLawElastoPlasticTakeda)law[0]).G[0];
                                G[1] += ((Objects.ConstitutiveLaw.ConstitutiveLawElastoPlasticTakeda)law[0]).G[1];
                                countG++;
                            }
                        }

                        if (countG > 0)
                        {
                            G[0] = G[0] / countG;
                            G[1] = G[1] / countG;
                            ((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Ur[0] = 2 * G[0] / (((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Fy[0] / ((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Area);
                            ((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Kt[0] = -((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Fy[0] / (((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Ur[0] - ((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Fy[0] / ((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).K);

                            ((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Ur[1] = 2 * G[1] / (((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Fy[1] / ((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Area);
                            ((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Kt[1] = -((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Fy[1] / (((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Ur[1] - ((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Fy[1] / ((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).K);

                            // Ur[0] is raised to at least the yield displacement Fy[0]/K, so the
                            // softening starts no earlier than yield.
                            if (((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Ur[0] < ((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Fy[0] / ((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).K)
                            {
                                ((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Ur[0] = ((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Fy[0] / ((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).K;
                            }

                            if (((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Ur[1] > ((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Fy[1] / ((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).K)
                            {
                                ((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Ur[1] = ((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).Fy[1] / ((Objects.SpringElastoPlasticTakeda)I.Trasv[I.idx(i, j)]).K;
                            }
                        }
                    }

                    // The ultimate displacement takes law[0] for both arguments.
                    I.Trasv[I.idx(i, j)].SetUltimateDisplacement(law[0], law[0]);

                }

            }

            for (var j = 0; j < I.Nspring; j++)
            {
                I.Slid[j] = SpringOperations.NewSpring(law[2].Type);

                // Each sliding spring covers an equal share of the length. With Length 2, Nspring
                // 4 and Thickness[0] 0.3, each has length 0.5 and area 0.15.
                I.Slid[j].Area = (I.Length / I.Nspring) * I.Thickness[0];
                I.Slid[j].Length = I.Length / I.Nspring;

                SpringOperations.SetInterfaceSlidSpring(e2, I.ReferenceSystem, n1.Key, n2.Key, n1.Point, n2.Point, I, law[2], I.Slid[j], ModelOperations.CheckTorsionalModel(), indFace);
            }

            // Coulomb02 and Coulomb03 sliding springs also get energy parameters, receiving the
            // whole law list.
            if (law[2].Type == SpringTypeEnum.Coulomb02)
            {
                for (var j = 0; j < I.Nspring; j++)
                {
                    ((Objects.SpringCoulomb02)I.Slid[j]).SetEnergyParameters(law, law);
                }
            }
            else if (law[2].Type == SpringTypeEnum.Coulomb03)
            {
                for (var j = 0; j < I.Nspring; j++)
                {
                    ((Objects.SpringCoulomb03)I.Slid[j]).SetEnergyParameters(law, law);
                }
            }

            for (var j = 0; j < I.Nspring; j++)
            {
                I.SlidOutPlan[j] = SpringOperations.NewSpring(law[4].Type);
                I.SlidOutPlan[j].Area = (I.Length / I.Nspring) * I.Thickness[0];
                I.SlidOutPlan[j].Length = I.Length / I.Nspring;

                SpringOperations.SetInterfaceSlidSpring(e2, I.ReferenceSystem, n1.Key, n2.Key, n1.Point, n2.Point, I, law[4], I.SlidOutPlan[j], ModelOperations.CheckTorsionalModel(), indFace);
            }
            // Among out-of-plane springs only Coulomb02 gets energy parameters.
            if (law[4].Type == SpringTypeEnum.Coulomb02)
            {
                for (var j = 0; j < I.Nspring; j++)
                    ((Objects.SpringCoulomb02)I.SlidOutPlan[j]).SetEnergyParameters(law, law);
            }            

        }

        /// <summary>
        /// True when either parent is a Restraint or a Solid.
        /// </summary>
        private static bool IsRestrained(ref InterfaceMF I)
        {
            if ((I.ParentTypeElement1 == ElementTypeEnum.Restraint)
                || (I.ParentTypeElement2 == ElementTypeEnum.Restraint)
                || (I.ParentTypeElement1 == ElementTypeEnum.Solid)
                || (I.ParentTypeElement2 == ElementTypeEnum.Solid))
                return true;

            return false;

        }

        /// <summary>
        /// Tags each spring with the interface key, the element type, its index within its own
        /// family (restarting at 0 for each family) and its purpose.
        /// </summary>
        public static void SetSpringProperty(ref InterfaceMF I)
        {
            for (var j = 0; j < I.Trasv.Count; j++)
            {
                I.Trasv[j].SetSpringProperty(I.Key, I.TypeElem, j, SpringPurposeEnum.Transversal1);
            }
            for (var j = 0; j < I.Slid.Count; j++)
            {
                I.Slid[j].SetSpringProperty(I.Key, I.TypeElem, j, SpringPurposeEnum.Slid);
            }
            for (var j = 0; j < I.SlidOutPlan.Count; j++)
            {
                I.SlidOutPlan[j].SetSpringProperty(I.Key, I.TypeElem, j, SpringPurposeEnum.SlidOutOfPlan);
            }
        }

        /// <summary>
        /// idRow and idSpring are 1-based here, as in the intrinsic grid.
        /// </summary>
        private static double GetAreaSpring(int idRow, int idSpring, Objects.InterfaceMF I)
        {
            return Operations.Area(GetTrasvSpringCoordinates(idRow, idSpring, I), true);
        }

        private static double GetAreaSpring(int idSpring, Objects.InterfaceMF I, ResponseTypeEnum response)
        {
            return Operations.Area(GetAreaSpringCoordinates(idSpring, I, response), true);
        }
        private static Vector2[] GetAreaSpringCoordinates(int p, InterfaceMF I, ResponseTypeEnum response)
        {
            return GetAreaTrasvSpringCoordinates(GetAreaTrasvSpringIntrinsicCoordinates(p, I, response), I);
        }

        private static Vector2[] GetTrasvSpringCoordinates(int idRow, int idSpring, Objects.InterfaceMF I)
        {
            return GetAreaTrasvSpringCoordinates(GetAreaTrasvSpringIntrinsicCoordinates(idRow, idSpring, I.Nspring, I.Nrow), I);
        }

        private static Vector2[] GetAreaTrasvSpringCoordinates(Vector2[] vert, InterfaceMF I)
        {

            var ret = new Vector2[4];
            // Devono essere presi i VInt del campo locale e non globale
            for (var i = 0; i < 4; i++)
            {
                ret[i] = GetAreaTrasvSpringCoordinate(i, vert, I);
            }
            return ret;



        }

        /// <summary>
        /// Bilinear map from intrinsic (ξ, η) in [-1,1]² to the local 2D quad VInt2D. (−1,−1),
        /// (1,−1), (1,1) and (−1,1) give corners 0 to 3, and (0,0) gives the average of the four.
        /// </summary>
        internal static Vector2 GetAreaTrasvSpringCoordinate(int i, Vector2[] vert, InterfaceMF I)
        {
            // Devono essere presi i VInt del campo locale e non globale
            return I.VInt2D[0] * (1 - vert[i].X) * (1 - vert[i].Y) / 4 + I.VInt2D[1] * (1 + vert[i].X) * (1 - vert[i].Y) / 4 + I.VInt2D[2] * (1 + vert[i].X) * (1 + vert[i].Y) / 4 + I.VInt2D[3] * (1 - vert[i].X) * (1 + vert[i].Y) / 4;
        }

        /// <summary>
        /// Turns a 0-based spring index into its intrinsic cell. For transversal-type responses,
        /// with Nspring = 4, p = 6 gives row 2 and column 3. Sliding families use one row with
        /// column p + 1, and the grid is divided by I.Slid.Count. Any other response returns four
        /// zero points, which all map to the quad's centre.
        /// </summary>
        internal static Vector2[] GetAreaTrasvSpringIntrinsicCoordinates(int p, InterfaceMF I, ResponseTypeEnum response)
        {
            var ret = new Vector2[4];
            int idRow, idCol;
            switch (response)
            {
                case ResponseTypeEnum.InterfaceTransversal1:
                case ResponseTypeEnum.Gmax:
                case ResponseTypeEnum.InterfaceTransversal1Phase:
                case ResponseTypeEnum.Stif_Gmax:
                    idRow = ((p) / I.Nspring) + 1;
                    idCol = ((p + 1) - ((idRow - 1) * I.Nspring));
                    ret = GetAreaTrasvSpringIntrinsicCoordinates(idRow, idCol, I.Nspring, I.Nrow);
                    break;

                case ResponseTypeEnum.InterfaceSlid:
                case ResponseTypeEnum.InterfaceSlidPhase:
                    idRow = 1;
                    idCol = (p + 1);
                    ret = GetAreaTrasvSpringIntrinsicCoordinates(idRow, idCol, I.Slid.Count, 1);
                    break;
                case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                case ResponseTypeEnum.InterfaceSlidOutOfPlanPhase:
                    idRow = 1;
                    idCol = (p + 1);
                    ret = GetAreaTrasvSpringIntrinsicCoordinates(idRow, idCol, I.Slid.Count, 1);
                    break;

            }

            return ret;

        }

        /// <summary>
        /// Cell corners, counter-clockwise and matching the corner order of the bilinear map. With
        /// Nspring = 4 and idSpring = 3, X runs from 0 to 0.5; with Nrow = 2 and idRow = 1, Y runs
        /// from −1 to 0.
        /// </summary>
        private static Vector2[] GetAreaTrasvSpringIntrinsicCoordinates(int idRow, int idSpring, int Nspring, int Nrow)
        {
            var ret = new Vector2[4];

            ret[0].X = (idSpring - 1) * 2f / Nspring - 1;
            ret[0].Y = (idRow - 1) * 2f / Nrow - 1;
            ret[1].X = (idSpring) * 2f / Nspring - 1;
            ret[1].Y = (idRow - 1) * 2f / Nrow - 1;
            ret[2].X = (idSpring) * 2f / Nspring - 1;
            ret[2].Y = (idRow) * 2f / Nrow - 1;
            ret[3].X = (idSpring - 1) * 2f / Nspring - 1;
            ret[3].Y = (idRow) * 2f / Nrow - 1;

            return ret;
        }

        #endregion

        #region Metodi per analisi dinamiche

        /// <summary>
        /// Collects the spring force increments dF into the interface's generalized forces F, then
        /// adds −F[i]·alpha to the right-hand side of A for every term of every Aff slot. Entries
        /// up to F[11] are written, so F needs at least 12 entries.
        /// </summary>
        public static void UpdateLoadVector(ref InterfaceMF I, ref MatrixManager.LinearSystem A, ref double[] F, bool DispControl)
        {
            Objects.Spring s;
            for (var i = 0; i < I.DimAffTot; i++)
            {
                // Only the first DimAffTot entries are cleared; the sums below build on these
                // zeros.
                F[i] = 0;
            }

            for (var i = 0; i < I.Nrow; i++)
            {
                for (var j = 0; j < I.Nspring; j++)
                {
                    s = I.Trasv[I.idx(i, j)];

                    // Se l'interfaccia è vincolata si considera centrata all'interno dell'asta ad una distanza dall'estremo 
                    // pari alla metà dell'asta relativa
                    if (!I.InterfacciaVincolata())
                    {
                        // Each transversal force is split between the two ends by lever arms over
                        // the length. With dF = 10, dj = 1.5, di = 0.5 and Length 2, F[3] gains
                        // 7.5, F[2] gains 2.5, and F[0] and F[1] lose the same amounts.
                        F[3] = F[3] + s.dF * I.Getdj(i, j) / I.Length;
                        F[2] = F[2] + s.dF * I.Getdi(i, j) / I.Length;

                        F[0] = F[0] + -s.dF * I.Getdj(i, j) / I.Length;
                        F[1] = F[1] + -s.dF * I.Getdi(i, j) / I.Length;
                    }
                    else
                    {
                        F[3] = F[3] + s.dF * I.Getdj(i, j) / I.Length;
                        F[2] = F[2] + s.dF * I.Getdi(i, j) / I.Length;

                        // For an interface that InterfacciaVincolata reports as constrained, slot
                        // 0 takes both shares and slot 1 takes a moment over half the length. With
                        // the same numbers, F[0] loses 10 and F[1] gains 1·(7.5 − 2.5) = 5.
                        F[0] = F[0] + -s.dF * I.Getdi(i, j) / I.Length + -s.dF * I.Getdj(i, j) / I.Length;
                        F[1] = F[1] + 1 / 2f * I.Length * (s.dF * I.Getdj(i, j) / I.Length - s.dF * I.Getdi(i, j) / I.Length);
                    }

                    // Slots 4 and 5 get equal and opposite eccentricity moments dF·EccSpring.
                    F[4] = F[4] + s.dF * I.EccSpring(i, j);
                    F[5] = F[5] + -s.dF * I.EccSpring(i, j);
                }
            }

            // In-plane sliding enters from the first sliding spring alone, equal and opposite in
            // slots 6 and 7.
            s = I.Slid[0];
            F[6] = F[6] + s.dF;
            F[7] = F[7] + -s.dF;

            double an2D = 0d;
            double an3D = 0d;

            F[8] = F[8] + an3D * I.SlidOutPlan[0].dF + an2D * I.SlidOutPlan[1].dF;
            F[9] = F[9] + an2D * I.SlidOutPlan[0].dF + an3D * I.SlidOutPlan[1].dF;
            F[10] = F[10] - (an3D * I.SlidOutPlan[0].dF + an2D * I.SlidOutPlan[1].dF);
            F[11] = F[11] - (an2D * I.SlidOutPlan[0].dF + an3D * I.SlidOutPlan[1].dF);

            for (var i = 0; i < I.DimAffTot; i++)
            {
                for (var j = 0; j < I.Aff[i].N; j++)
                {
                    // Aff dof numbers are 1-based, while Sumb takes 0-based indices.
                    var gdlIndex = I.Aff[i].Read_Gdl(j) - 1;
                    A.Sumb(gdlIndex, -F[i] * I.Aff[i].Read_Alfa(j));
                }
            }


        }

        #endregion

        /// <summary>
        /// Calls Commit on each spring of the three families, in the order Trasv, Slid,
        /// SlidOutPlan.
        /// </summary>
        public static void Commit(Objects.InterfaceMF I)
        {
            for (var ii = 0; ii < I.Trasv.Count; ii++)
            {
                I.Trasv[ii].Commit();
            }
            for (var ii = 0; ii < I.Slid.Count; ii++)
            {
                I.Slid[ii].Commit();
            }
            for (var ii = 0; ii < I.SlidOutPlan.Count; ii++)
            {
                I.SlidOutPlan[ii].Commit();
            }
        }

    }
}
