using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommonObjectManagement;
using EventLoggerAndDebug;
using ExcelLibrary.Excel;
using MatrixManager;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.Analyses;
using Objects.ComputationalElements;
using Objects.Loads;
using Objects.Material;
using Objects.Object;
using Objects.Others;
using Objects.Section;
using Objects.Template;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using UtilityLibrary.Vector3F;
using XNALibrary;
using XNALibrary.Geometry;
using XNALibrary.UIDeviceControl;
using DrawingPlane = XNALibrary.UIDeviceControl.DrawingPlane;
using Vector3 = Microsoft.Xna.Framework.Vector3;


namespace ModelManagement.ComputationalElementsOperations
{
    /// <summary>
    /// Holds no state of its own; each method takes the frame and, where needed, the Collections
    /// container, and reads the shared drawing settings from the static ModelDrawer and
    /// ModelSelector classes.
    /// </summary>
    public static class FrameSDBOperations
    {
        /// <summary>
        /// Convenience overload that forwards the camera's current view direction to the rule
        /// below.
        /// </summary>
        internal static bool IsVisible(Collections Collections, Camera _camera, ViewTypeEnum ViewType, Objects.Frame t)
        {
            return IsVisible(Collections, _camera.ViewDirection, ViewType, t);
        }

        /// <summary>
        /// A frame is visible when both the frame layer and the frame itself are switched on, and
        /// in plan-like views when at least one end node lies between the bottom and top drawing
        /// planes. In the Geometric view type, frames with a parent element are hidden regardless
        /// of the earlier result.
        /// </summary>
        internal static bool IsVisible(Collections Collections, ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType, Objects.Frame t)
        {
            var isVisible = ModelDrawer.FrameSettings.IsVisible && t.Visible;

            if (isVisible)
            {
                // Counts the end nodes that fall outside the drawing-plane band; the frame is
                // hidden only when both ends are outside. For example, one node inside and one
                // outside gives violations = 1 and the frame stays visible.
                if (ViewDirection == ViewDirectionEnum.ParallelToDrawingPlane)
                {
                    var IsInPlan = true;
                    var violations = 0;
                    for (var i = 0; i < 2; i++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(
                            Collections.Nodes.Collection[t.NodeKeys[i]].Point))
                        {
                            IsInPlan &= true;
                        }
                        else
                        {
                            IsInPlan &= false;
                            violations++;
                        }

                    }

                    if (!IsInPlan && violations > 1)
                    {
                        isVisible = false;
                    }
                }
                else if (!ViewDirectionManager.Is3Dview(ViewDirection))
                {
                    var IsInPlan = true;
                    var violations = 0;
                    for (var i = 0; i < 2; i++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(
                            Collections.Nodes.Collection[t.NodeKeys[i]].Point))
                        {
                            IsInPlan &= true;
                        }
                        else
                        {
                            IsInPlan &= false;
                            violations++;
                        }
                    }

                    if (!IsInPlan && violations > 1)
                    {
                        isVisible = false;
                    }
                }
            }

            // This check runs after the band test and can only turn visibility off, never on.
            if (ViewType == ViewTypeEnum.Geometric)
            {
                if (t.ParentTypeElement != ElementTypeEnum.None)
                {
                    isVisible = false;
                }
            }

            return isVisible;
        }


        #region Draw

        /// <summary>
        /// Draws the frame's local axes with an axis length of one fifth of the node-to-node
        /// distance, so a 5 m frame gets 1 m axes; the origin vector is passed as the center
        /// argument.
        /// </summary>
        public static void DrawReferenceSystem(ref Collections Collections, Objects.Frame f)
        {
            var L = 0f;
            var P1 = Collections.Nodes.Collection[f.NodeKeys[0]].Point;
            var P2 = Collections.Nodes.Collection[f.NodeKeys[1]].Point;
            L = (P2 - P1).Length() * 0.2f;
            var C = Vector3.Zero;
            ModelDrawer.DrawReferenceSystem(f.ReferenceSystem, C, L);
        }

        /// <summary>
        /// Draws the undeformed frame either as a polyline between its end nodes or, when
        /// IsExtruded is set, as a solid swept from the section outline along its length. When the
        /// frame is selected, it then redraws the master elements of its connection nodes. Color
        /// can be overridden by section or material template, and any exception raised while
        /// drawing is caught and discarded, so a missing node or template leaves the frame undrawn
        /// instead of stopping the draw pass.
        /// </summary>
        public static void Draw(ref GraphicsDevice dev, ref Camera Camera, ref Collections Collections, Objects.Frame f, Color Color,
            Color BorderColor, float ThicknessBorder, float Alpha, ViewColorElementEnum ViewColorElement,
            bool IsExtruded, bool Selected)
        {
            try
            {
                // While a response is being shown, the undeformed shape is drawn faded: the alpha
                // is replaced by AlphaUndeformed and the color is premultiplied by it.
                if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
                {
                    Alpha = ModelDrawer.AlphaUndeformed;
                    Color = Color * Alpha;
                }

                // End points come from the two nodes in NodeKeys, in key order; index 0 is the
                // start node and index 1 the end node.
                var P = new Vector3[2];
                for (var i = 0; i < 2; i++)
                {
                    var Ni = Collections.Nodes.Get(f.NodeKeys[i]).GetAs<Node>();
                    P[i] = Ni.Point;
                }

                // The bySection and byMaterial modes replace the caller's color with the template
                // color scaled by Alpha; any other mode keeps the color passed in. byMaterial goes
                // through the section template to reach its material key.
                switch (ViewColorElement)
                {
                    case ViewColorElementEnum.bySection:
                        Color = Collections.Templates[f.SectionTemplateKey].ColorXNA * (float)Alpha;
                        break;
                    case ViewColorElementEnum.byMaterial:
                        var Fs = Collections.Templates[f.SectionTemplateKey] as FrameSectionTemplateBase;
                        Color = Collections.Templates[Fs.GetMaterialKey()].ColorXNA * (float)Alpha;
                        break;
                }
                
                // Line mode: the polyline width is zero unless the frame is selected, in which
                // case it is drawn yellow at twice the fine thickness.
                if (!IsExtruded)
                {
                    if (Selected)
                    {
                        Color = Color.Yellow;

                        ThicknessBorder = 2 * ModelDrawer.ThicknessFine();
                    }
                    else
                    {
                        ThicknessBorder = 0;
                    }

                    Polyline.Draw(ref P, false, Color, ThicknessBorder);
                }
                else
                {
                    //Solido 3D
                    {
                        // A zero length is treated as not yet computed and is stored back on the
                        // frame, so this draw call can change f.L.
                        if (f.L == 0)
                        {
                            f.L = (P[1] - P[0]).Length();
                        }

                        var L = f.L;
                        var Fs = Collections.Templates[f.SectionTemplateKey] as FrameSectionTemplateBase;

                        // The outline lies in the local Y-Z plane. Polygon2 is the same collection
                        // as Polygon1, and because Vector3 is a struct, setting X on the copies
                        // below leaves the stored outline points unchanged.
                        var Polygon1 = Fs.Polygon(FrameSectionAlignmentEnum.MidleCenter);
                        var Polygon2 = Polygon1;
                        var X1 = 0f;
                        var X2 = L;

                        Vector3 P1, P2, P3, P4;
                        var totnodes = Polygon1.Count;
                        // Each outline edge from vertex i-1 to i is swept into a quad from local X
                        // = 0 to X = L, then mapped to global coordinates and filled; with an
                        // n-vertex outline this loop draws n-1 side faces.
                        for (var i = 1; i < totnodes; i++)
                        {
                            P1 = Polygon1.Collection[i - 1].Point;
                            P2 = Polygon1.Collection[i].Point;
                            P3 = Polygon2.Collection[i].Point;
                            P4 = Polygon2.Collection[i - 1].Point;
                            P1.X = X1;
                            P2.X = X1;
                            P3.X = X2;
                            P4.X = X2;
                            P1 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P1);
                            P2 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P2);
                            P3 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P3);
                            P4 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P4);
                            Patch.Draw(P1, P2, P3, P4, Color);
                        }

                        // Closes the side surface with the edge from the last outline vertex back
                        // to the first, which the loop above does not cover.
                        P1 = Polygon1.Collection[totnodes - 1].Point;
                        P2 = Polygon1.Collection[0].Point;
                        P3 = Polygon2.Collection[0].Point;
                        P4 = Polygon2.Collection[totnodes - 1].Point;
                        P1.X = X1;
                        P2.X = X1;
                        P3.X = X2;
                        P4.X = X2;
                        P1 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P1);
                        P2 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P2);
                        P3 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P3);
                        P4 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P4);
                        Patch.Draw(P1, P2, P3, P4, Color);

                        // Draws the border lines that run along the length at each pair of
                        // consecutive outline vertices, using the same swept quads as the faces.
                        for (var i = 1; i < totnodes; i++)
                        {
                            P1 = Polygon1.Collection[i - 1].Point;
                            P2 = Polygon1.Collection[i].Point;
                            P3 = Polygon2.Collection[i].Point;
                            P4 = Polygon2.Collection[i - 1].Point;
                            P1.X = X1;
                            P2.X = X1;
                            P3.X = X2;
                            P4.X = X2;
                            P1 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P1);
                            P2 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P2);
                            P3 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P3);
                            P4 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P4);
                            Polyline.Draw(P2, P3, BorderColor, ThicknessBorder, false);
                            Polyline.Draw(P4, P1, BorderColor, ThicknessBorder, false);
                        }

                        // The outline is fetched again for the end caps, which are drawn only when
                        // it has exactly four vertices; other outlines get no caps.
                        Polygon1 = Fs.Polygon(FrameSectionAlignmentEnum.MidleCenter);
                        X1 = 0;
                        if (totnodes == 4)
                        {
                            var i = 0;
                            P1 = Polygon1.Collection[i].Point;
                            P2 = Polygon1.Collection[i + 1].Point;
                            P3 = Polygon1.Collection[i + 2].Point;
                            P4 = Polygon1.Collection[i + 3].Point;
                            P1.X = X1;
                            P2.X = X1;
                            P3.X = X1;
                            P4.X = X1;
                            P1 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P1);
                            P2 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P2);
                            P3 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P3);
                            P4 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P4);
                            // The start cap's vertices are passed in reverse order, so its winding
                            // is opposite to the end cap drawn below.
                            Patch.Draw(P4, P3, P2, P1, Color);
                            Polyline.Draw(P1, P2, BorderColor, ThicknessBorder, false);
                            Polyline.Draw(P2, P3, BorderColor, ThicknessBorder, false);
                            Polyline.Draw(P3, P4, BorderColor, ThicknessBorder, false);
                            Polyline.Draw(P4, P1, BorderColor, ThicknessBorder, false);
                        }

                        // End cap at X = L with the vertices in forward order.
                        X1 = L;
                        if (totnodes == 4)
                        {
                            var i = 0;
                            P1 = Polygon1.Collection[i].Point;
                            P2 = Polygon1.Collection[i + 1].Point;
                            P3 = Polygon1.Collection[i + 2].Point;
                            P4 = Polygon1.Collection[i + 3].Point;
                            P1.X = X1;
                            P2.X = X1;
                            P3.X = X1;
                            P4.X = X1;
                            P1 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P1);
                            P2 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P2);
                            P3 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P3);
                            P4 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P4);
                            Patch.Draw(P1, P2, P3, P4, Color);
                            Polyline.Draw(P1, P2, BorderColor, ThicknessBorder, false);
                            Polyline.Draw(P2, P3, BorderColor, ThicknessBorder, false);
                            Polyline.Draw(P3, P4, BorderColor, ThicknessBorder, false);
                            Polyline.Draw(P4, P1, BorderColor, ThicknessBorder, false);
                        }

                        Polygon1 = null;
                        Polygon2 = null;
                    }
                }

                //Nodes
                if (f.Selected)
                {
                    foreach (var n in f.NodeCKeys)
                    {
                        var MasterElements
                            = Collections.NodeC.Get(n).GetAs<NodeC>().MasterElements;
                        foreach (var masteritem in MasterElements)
                        {
                            switch (masteritem.Value)
                            {
                                case ElementTypeEnum.Quad:
                                    if (ModelDrawer.QuadSettings.IsVisible)
                                    {
                                        var master = Collections.Quads.Get(masteritem.Key).GetAs<Quad>();
                                        if (master != null)
                                        {
                                            master.Draw(ModelDrawer.ColorSelected, ModelDrawer.ColorNotSelected, 0, 1);
                                        }
                                    }

                                    break;
                                case ElementTypeEnum.Vertex:
                                    if (ModelDrawer.VertexSettings.IsVisible)
                                    {
                                        var master = Collections.Vertices.Get(masteritem.Key).GetAs<Vertex>();
                                        if (master != null)
                                        {
                                            VertexOperations.Draw(master, ModelDrawer.ColorSelected,
                                                ModelDrawer.ColorNotSelected, 0, 1, ModelDrawer.VertexSettings.IsExtruded);
                                        }
                                    }

                                    break;

                                case ElementTypeEnum.Solid:
                                    if (ModelDrawer.SolidSettings.IsVisible)
                                    {
                                        var master = Collections.Solids.Get(masteritem.Key).GetAs<Solid>();
                                        if (master != null)
                                        {
                                            SolidOperations.Draw(master, ModelDrawer.ColorSelected, 0,
                                                ModelDrawer.ColorNotSelected, 0);
                                        }
                                    }

                                    break;
                            }
                        }
                    }
                }

                // End nodes are highlighted only when exactly one element is selected in the
                // model.
                if (ModelSelector.NumOfElementsSelected == 1)
                {
                    NodeOperations.Draw(f.NodeKeys, f.Selected);
                }

                // Releasing the local array has no effect on the caller, since P was created
                // inside this method.
                P = null;
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Fills the four per-vertex values used by a patch: entries 0 and 1 come from the first
        /// section and entries 2 and 3 from the second, matching DrawPatch's vertex order (two
        /// vertices at X1, then two at X2). It then converts each value to a color on the current
        /// patch map range. Response types not listed give every vertex colorDefault.
        /// </summary>
        private static void SetColorMap(ref float[] values, ref Color[] colors, Objects.Frame f,
            FrameSection fs1, FrameSection fs2, int IndFs1, int IndFs2, Vector3 Uo1, Vector3 Uo2, Vector3 Ro1, Vector3 Ro2,
            Color colorDefault, ColorModeEnum ColorMode, ResponseTypeEnum ResponseType)
        {
            var patchNotExistig = false;
            switch (ResponseType)
            {
                // Displacement and rotation cases read the local vectors as passed in; the _O
                // displacement cases further down rotate them to the global system first.
                case ResponseTypeEnum.FrameDisplX:
                    values[0] = values[1] = Uo1.X;
                    values[2] = values[3] = Uo2.X;
                    break;
                case ResponseTypeEnum.FrameDisplY:
                    values[0] = values[1] = Uo1.Y;
                    values[2] = values[3] = Uo2.Y;
                    break;
                case ResponseTypeEnum.FrameDisplZ:
                    values[0] = values[1] = Uo1.Z;
                    values[2] = values[3] = Uo2.Z;
                    break;
                case ResponseTypeEnum.FrameDispl:
                    values[0] = values[1] = Uo1.Length();
                    values[2] = values[3] = Uo2.Length();
                    break;
                case ResponseTypeEnum.FrameRotationsX:
                    values[0] = values[1] = Ro1.X;
                    values[2] = values[3] = Ro2.X;
                    break;
                case ResponseTypeEnum.FrameRotationsY:
                    values[0] = values[1] = Ro1.Y;
                    values[2] = values[3] = Ro2.Y;
                    break;
                case ResponseTypeEnum.FrameRotationsZ:
                    values[0] = values[1] = Ro1.Z;
                    values[2] = values[3] = Ro2.Z;
                    break;
                // Strain, curvature, force and moment cases read the two sections' Status getters
                // directly.
                case ResponseTypeEnum.FrameAxialStrain:
                    values[0] = values[1] = fs1.Status.GetEps();
                    values[2] = values[3] = fs2.Status.GetEps();
                    break;
                case ResponseTypeEnum.FrameCurvaturesY:
                    values[0] = values[1] = fs1.Status.GetCurvY();
                    values[2] = values[3] = fs2.Status.GetCurvY();
                    break;
                case ResponseTypeEnum.FrameCurvaturesZ:
                    values[0] = values[1] = fs1.Status.GetCurvZ();
                    values[2] = values[3] = fs2.Status.GetCurvZ();
                    break;
                case ResponseTypeEnum.FrameCurvaturesT:
                    values[0] = values[1] = fs1.Status.GetCurvT();
                    values[2] = values[3] = fs2.Status.GetCurvT();
                    break;
                case ResponseTypeEnum.FrameCurvatures:
                    values[0] = values[1] = fs1.Status.GetCurv();
                    values[2] = values[3] = fs2.Status.GetCurv();
                    break;
                case ResponseTypeEnum.FrameAxialForces:
                    values[0] = values[1] = fs1.Status.GetN();
                    values[2] = values[3] = fs2.Status.GetN();
                    break;
                // Beta cases index the frame's per-section beta arrays with IndFs1 and IndFs2;
                // when an array is null, the values buffer keeps whatever the caller had stored in
                // it.
                case ResponseTypeEnum.FrameBetaX:
                    if (f.TbetaX != null)
                    {
                        values[0] = values[1] = Convert.ToSingle(f.TbetaX[IndFs1]);
                        values[2] = values[3] = Convert.ToSingle(f.TbetaX[IndFs2]);
                    }

                    break;
                case ResponseTypeEnum.FrameBetaY:
                    if (f.TbetaY != null)
                    {
                        values[0] = values[1] = Convert.ToSingle(f.TbetaY[IndFs1]);
                        values[2] = values[3] = Convert.ToSingle(f.TbetaY[IndFs2]);
                    }

                    break;
                case ResponseTypeEnum.FrameBetaZ:
                    if (f.TbetaZ != null)
                    {
                        values[0] = values[1] = Convert.ToSingle(f.TbetaZ[IndFs1]);
                        values[2] = values[3] = Convert.ToSingle(f.TbetaZ[IndFs2]);
                    }

                    break;
                case ResponseTypeEnum.FrameBetaT:
                    if (f.TbetaT != null)
                    {
                        values[0] = values[1] = Convert.ToSingle(f.TbetaT[IndFs1]);
                        values[2] = values[3] = Convert.ToSingle(f.TbetaT[IndFs2]);
                    }
                    break;
                case ResponseTypeEnum.FrameMy:
                    values[0] = values[1] = fs1.Status.GetMy();
                    values[2] = values[3] = fs2.Status.GetMy();
                    break;
                case ResponseTypeEnum.FrameMz:
                    values[0] = values[1] = fs1.Status.GetMz();
                    values[2] = values[3] = fs2.Status.GetMz();
                    break;
                case ResponseTypeEnum.FrameM:
                    values[0] = values[1] = fs1.Status.GetM();
                    values[2] = values[3] = fs2.Status.GetM();
                    break;
                case ResponseTypeEnum.FrameMt:
                    values[0] = values[1] = fs1.Status.GetMt();
                    values[2] = values[3] = fs2.Status.GetMt();
                    break;
                // Rotates the local section displacement into the global system, so
                // DisplacementX_O colors by the global X component, not the local one.
                case ResponseTypeEnum.DisplacementX_O:
                    values[0] = values[1] = f.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Uo1).X;
                    values[2] = values[3] = f.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Uo2).X;
                    break;
                case ResponseTypeEnum.DisplacementY_O:
                    values[0] = values[1] = f.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Uo1).Y;
                    values[2] = values[3] = f.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Uo2).Y;
                    break;
                case ResponseTypeEnum.DisplacementZ_O:
                    values[0] = values[1] = f.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Uo1).Z;
                    values[2] = values[3] = f.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Uo2).Z;
                    break;
                case ResponseTypeEnum.TotalDisplacement_O:
                    values[0] = values[1] = Uo1.Length();
                    values[2] = values[3] = Uo2.Length();
                    break;
                case ResponseTypeEnum.FrameShearYForces:
                    values[0] = values[1] = fs1.Status.GetVy();
                    values[2] = values[3] = fs2.Status.GetVy();
                    break;
                case ResponseTypeEnum.FrameShearZForces:
                    values[0] = values[1] = fs1.Status.GetVz();
                    values[2] = values[3] = fs2.Status.GetVz();
                    break;
                case ResponseTypeEnum.FrameShearYForcesRd:
                    values[0] = values[1] = fs1.Status.GetVyRd();
                    values[2] = values[3] = fs2.Status.GetVyRd();
                    break;
                case ResponseTypeEnum.FrameShearZForcesRd:
                    values[0] = values[1] = fs1.Status.GetVzRd();
                    values[2] = values[3] = fs2.Status.GetVzRd();
                    break;
                case ResponseTypeEnum.FrameShearYForcesRdRatio:
                    values[0] = values[1] = fs1.Status.GetVyRdRatio();
                    values[2] = values[3] = fs2.Status.GetVyRdRatio();
                    break;
                case ResponseTypeEnum.FrameShearZForcesRdRatio:
                    values[0] = values[1] = fs1.Status.GetVzRdRatio();
                    values[2] = values[3] = fs2.Status.GetVzRdRatio();
                    break;
                default:
                    patchNotExistig = true;
                    break;
            }

            // With UpdateLimits on, each of the four values is passed to Patch.SetMapValues before
            // it is mapped, so the current values take part in the map range used for the colors.
            for (var i = 0; i < 4; i++)
            {
                if (ModelDrawer.UpdateLimits)
                {
                    Patch.SetMapValues(values[i]);
                }

                if (patchNotExistig)
                {
                    colors[i] = colorDefault;
                }
                else
                {
                    // The color is taken from the value's position between MapMinValue and
                    // MapMaxValue in the chosen color mode.
                    colors[i] =
                        CustomConverter.GetXNAColorFromValue(values[i], Patch.MapMaxValue, Patch.MapMinValue, ColorMode, 5);
                }
            }


        }

        /// <summary>
        /// Builds and draws one quad of a deformed tube between outline vertices IndPol1 and
        /// IndPol2: the pair at abscissa X1 is moved by Uo1/Ro1 and the pair at X2 by Uo2/Ro2. The
        /// displacement is applied while the outline point still has X = 0, so rotations act about
        /// the section center; only afterwards is the abscissa added along local X and the point
        /// mapped to global. P is reused as a four-slot buffer and is overwritten.
        /// </summary>
        private static void DrawPatch(ref GraphicsDevice dev, ref Camera Camera, Objects.Frame f, ref Vector3[] P,
            int IndPol1, int IndPol2, ref Vector3FCollection Polygon1, ref Vector3FCollection Polygon2, ref float X1,
            ref float X2, ref Vector3 Uo1, ref Vector3 Uo2, ref Vector3 Ro1, ref Vector3 Ro2, ref Color[] colors, ref float[] values,
            ref float Alpha, ref Color BorderColor, ref float ThicknessBorder)
        {
            P[0] = Polygon1.Collection[IndPol1].Point;
            P[1] = Polygon1.Collection[IndPol2].Point;
            P[2] = Polygon2.Collection[IndPol2].Point;
            P[3] = Polygon2.Collection[IndPol1].Point;
            GetDisplacements(ref P[0], ref Uo1, ref Ro1, f.ReferenceSystem);
            GetDisplacements(ref P[1], ref Uo1, ref Ro1, f.ReferenceSystem);
            GetDisplacements(ref P[2], ref Uo2, ref Ro2, f.ReferenceSystem);
            GetDisplacements(ref P[3], ref Uo2, ref Ro2, f.ReferenceSystem);
            P[0].X += X1;
            P[1].X += X1;
            P[2].X += X2;
            P[3].X += X2;

            for (var i = 0; i < 4; i++)
            {
                P[i] = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P[i]);
            }

            Patch.Draw(P, colors, values, Alpha, true);

            // Only the edge between P[1] and P[2], the one lying along the length, gets a border
            // line.
            Polyline.Draw(P[1], P[2], BorderColor, ThicknessBorder, false);
        }


        /// <summary>
        /// Draws the deformed frame as a color-mapped tube, one ring of patches for each pair of
        /// consecutive sections, then closes the two ends with caps when the outline has four
        /// vertices, and finally may add a chord-rotation marker. Nothing is drawn when SectionKeys
        /// is null, and drawing stops at the first section that cannot be found.
        /// </summary>
        public static void DrawDisplacements(ref GraphicsDevice dev, ref Camera Camera, ref Collections Collections,
            Objects.Frame f, Color Color, Color BorderColor, float ThicknessBorder, float Alpha,
            float ScaleFactorResponse)
        {
            var P = new Vector3[2];
            for (var i = 0; i < 2; i++)
            {
                var Ni = Collections.Nodes.Get(f.NodeKeys[i]).GetAs<Node>();
                P[i] = Ni.Point;
            }

            // The color mode depends only on the response type currently selected in ModelDrawer.
            var colorMode = DefaultValues.GetColorModeEnumByResponseTypeEnum(ModelDrawer.ResponseType);

            var P2 = new Vector3[4];
            var values = new float[4];
            var colors = new Color[4];
            var length = (P[0] - P[1]).Length();
            var fst = Collections.Templates[f.SectionTemplateKey] as FrameSectionTemplateBase;
            Vector3FCollection Polygon1, Polygon2;
            var X1 = 0f;
            var X2 = length;

            // Extruded mode uses the real section outline; otherwise a square of side 2b is used,
            // so b = 0.05 gives a 0.1 by 0.1 tube around the axis.
            if (ModelDrawer.FrameSettings.IsExtruded)
            {
                Polygon1 = fst.Polygon(FrameSectionAlignmentEnum.MidleCenter);
            }
            else
            {
                var b = ModelDrawer.ThicknessBold();
                Polygon1 = new Vector3FCollection();
                Polygon1.Collection.Add(new Vector3F("1", 0, -b, -b));
                Polygon1.Collection.Add(new Vector3F("1", 0, b, -b));
                Polygon1.Collection.Add(new Vector3F("1", 0, b, b));
                Polygon1.Collection.Add(new Vector3F("1", 0, -b, b));
            }

            // The number of outline vertices sets how many patches form each ring.
            var numIntPts = Polygon1.Count;
            Polygon2 = Polygon1;
            var refsys = f.ReferenceSystemE1;

            if (f.SectionKeys == null)
            {
                return;
            }

            // Loops over NSections-1 consecutive pairs; X1 and X2 are the two sections' abscissae
            // along the local axis, so each ring spans exactly one pair.
            for (var i = 0; i < f.NSections - 1; i++)
            {
                var fs = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                var fsplus = Collections.FrameSections.Get(f.SectionKeys[i + 1]) as FrameSection;

                if (fs == null || fsplus == null)
                {
                    return;
                }

                X1 = Convert.ToSingle(fs.Abscissa);
                X2 = Convert.ToSingle(fsplus.Abscissa);

                //set colors
                var Uo1 = fs.Status.GetDisplacementsSx();
                var rot1 = fs.Status.GetRotationsSx();
                var Uo2 = fsplus.Status.GetDisplacementsSx();
                var rot2 = fsplus.Status.GetRotationsSx();
                // Colors are computed from the unscaled response values, and only the geometry
                // below is amplified by ScaleFactorResponse.
                SetColorMap(ref values, ref colors, f, fs, fsplus, i, i + 1, Uo1, Uo2, rot1, rot2,
                    Color, colorMode, ModelDrawer.ResponseType);

                Uo1 *= ScaleFactorResponse;
                rot1 *= ScaleFactorResponse;
                Uo2 *= ScaleFactorResponse;
                rot2 *= ScaleFactorResponse;

                for (var j = 1; j < numIntPts; j++)
                {
                    DrawPatch(ref dev, ref Camera, f, ref P2, j - 1, j, ref Polygon1, ref Polygon2, ref X1, ref X2,
                        ref Uo1, ref Uo2, ref rot1, ref rot2, ref colors, ref values, ref Alpha, ref BorderColor,
                        ref ThicknessBorder);
                }

                // Closing patch from the last outline vertex back to vertex 0.
                DrawPatch(ref dev, ref Camera, f, ref P2, numIntPts - 1, 0, ref Polygon1, ref Polygon2, ref X1, ref X2,
                    ref Uo1, ref Uo2, ref rot1, ref rot2, ref colors, ref values, ref Alpha, ref BorderColor,
                    ref ThicknessBorder);
            }

            //fs1
            var fs1 = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;

            X1 = 0;
            var Uo = fs1.Status.GetDisplacementsSx();
            var rot = fs1.Status.GetRotationsSx();
            SetColorMap(ref values, ref colors, f, fs1, fs1, 0, 0, Uo, Uo, rot, rot, Color,
                colorMode, ModelDrawer.ResponseType);
            Uo *= ScaleFactorResponse;
            rot *= ScaleFactorResponse;

            // Each cap vertex is displaced about the section center, placed at X1 = 0, then mapped
            // to global.
            if (Polygon1.Collection.Count == 4)
            {
                for (var i = 0; i < 4; i++)
                {
                    P2[i] = Polygon1.Collection[i].Point;
                    GetDisplacements(ref P2[i], ref Uo, ref rot, f.ReferenceSystem);
                    P2[i].X += X1;
                    P2[i] = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P2[i]);
                }

                Patch.Draw(P2, colors, values, Alpha, false);
                Polyline.Draw(ref P2, true, BorderColor, ThicknessBorder);
            }

            // End cap at X = length, using the last section's response.
            var fs2 = Collections.FrameSections.Get(f.SectionKeys.Last()) as FrameSection;
            X1 = length;
            if (fs2 == null)
            {
                return;
            }

            var Ldidx = f.SectionKeys.Count - 1;
            Uo = fs2.Status.GetDisplacementsSx();
            rot = fs2.Status.GetRotationsSx();
            SetColorMap(ref values, ref colors, f, fs2, fs2, Ldidx, Ldidx, Uo, Uo, rot, rot, Color,
                colorMode, ModelDrawer.ResponseType);
            Uo *= ScaleFactorResponse;
            rot *= ScaleFactorResponse;

            if (numIntPts == 4)
            {
                for (var i = 0; i < 4; i++)
                {
                    P2[i] = Polygon1.Collection[i].Point;
                    GetDisplacements(ref P2[i], ref Uo, ref rot, f.ReferenceSystem);
                    P2[i].X += X1;
                    P2[i] = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P2[i]);
                }

                Patch.Draw(P2, colors, values, Alpha, true);
                Polyline.Draw(ref P2, true, BorderColor, ThicknessBorder);
            }

            // P2 now holds the points last written by the cap or patch code, and its first point
            // anchors the chord-rotation marker.
            DrawChordRotation(ref dev, ref Camera, Collections, f, P2, colorMode);
        }


        /// <summary>
        /// Draws the deformed frame as a rectangular tube whose height is reduced in each segment
        /// from that segment's CbetaZ value, all in one uniform color. The section template must be
        /// a RectangularSectionTemplate, or the cast below throws.
        /// </summary>
        public static void DrawDisplacementsNucleoElastico(ref GraphicsDevice dev, ref Camera Camera,
            ref Collections Collections, Objects.Frame f, Color Color, Color BorderColor, float ThicknessBorder,
            float Alpha, float ScaleFactorResponse)
        {
            var P = new Vector3[2];
            for (var i = 0; i < 2; i++)
            {
                var Ni = Collections.Nodes.Get(f.NodeKeys[i]).GetAs<Node>();
                P[i] = Ni.Point;
            }

            var colorMode = DefaultValues.GetColorModeEnumByResponseTypeEnum(ModelDrawer.ResponseType);

            var P2 = new Vector3[4];
            var values = new float[4];
            var colors = new Color[4];
            // Every vertex gets the caller's color; values is never filled here, so its entries
            // stay zero.
            for (var i = 0; i < 4; i++)
            {
                colors[i] = Color;
            }
            var length = (P[0] - P[1]).Length();
            var fst = Collections.Templates[f.SectionTemplateKey] as FrameSectionTemplateBase;
            
            // One unit is added to the template height and width before they are used.
            var H = fst.GetH() + 1f;
            var B =  ((RectangularSectionTemplate)fst).B+1f;
            var hi = H;
            var Polygon1 = new Vector3FCollection();


            var numIntPts = 4;
            var Polygon2 = Polygon1;
            var L1 = 0f;
            var L2 = length;
            var refsys = f.ReferenceSystemE1;

            if (f.SectionKeys == null)
            {
                return;
            }

            for (var i = 0; i < f.NSections - 1; i++)
            {
                var fs = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                var fsplus = Collections.FrameSections.Get(f.SectionKeys[i + 1]) as FrameSection;

                if (fs == null || fsplus == null)
                {
                    return;
                }

                L1 = Convert.ToSingle(fs.Abscissa);
                L2 = Convert.ToSingle(fsplus.Abscissa);

                var Uo1 = fs.Status.GetDisplacementsSx();
                var rot1 = fs.Status.GetRotationsSx();
                var Uo2 = fsplus.Status.GetDisplacementsSx();
                var rot2 = fsplus.Status.GetRotationsSx();

                // The segment height is H times the cube root of (1 - CbetaZ[i]); for example, H =
                // 31 and CbetaZ = 0.875 give 31 * 0.5 = 15.5.
                hi = Convert.ToSingle(H * Math.Pow((1 - f.CbetaZ[i]), 1.0 / 3));
                // Polygon2 refers to the same collection, so clearing and refilling it here sets
                // the outline at both ends of the segment.
                Polygon1.Clear();
                Polygon1.Collection.Add(new Vector3F("1", 0, -hi / 2f, -B / 2f));
                Polygon1.Collection.Add(new Vector3F("2", 0, hi / 2f, -B / 2f));
                Polygon1.Collection.Add(new Vector3F("3", 0, hi / 2f, B / 2f));
                Polygon1.Collection.Add(new Vector3F("4", 0, -hi / 2f, B / 2f));

                Uo1 *= ScaleFactorResponse;
                rot1 *= ScaleFactorResponse;
                Uo2 *= ScaleFactorResponse;
                rot2 *= ScaleFactorResponse;

                for (var j = 1; j < numIntPts; j++)
                {
                    DrawPatch(ref dev, ref Camera, f, ref P2, j - 1, j, ref Polygon1, ref Polygon2, ref L1, ref L2,
                        ref Uo1, ref Uo2, ref rot1, ref rot2, ref colors, ref values, ref Alpha, ref BorderColor,
                        ref ThicknessBorder);

                }

                DrawPatch(ref dev, ref Camera, f, ref P2, numIntPts - 1, 0, ref Polygon1, ref Polygon2, ref L1, ref L2,
                    ref Uo1, ref Uo2, ref rot1, ref rot2, ref colors, ref values, ref Alpha, ref BorderColor,
                    ref ThicknessBorder);
            }
        }

        /// <summary>
        /// Draws a sphere colored by the parent geometric frame's chord rotation at one end of the
        /// deformed frame, but only for frames that pass the solver and orientation checks below
        /// and that are the first or last sub-frame of their parent.
        /// </summary>
        private static void DrawChordRotation(ref GraphicsDevice dev, ref Camera Camera, Collections Collections, Objects.Frame f, Vector3[] P
            , ColorModeEnum ColorMode)
        {
            // Runs only when the active solver is SolverEnum.OpenSees.
            if (Software.Solver == SolverEnum.OpenSees)
            {
                // The three local flags have fixed values: drawcr = 1 disables the first test,
                // isfirst = false makes any frame with |E1.Z| below 1 return, and isnoEIConst =
                // false keeps the section-name test active. Only frames whose local axis has
                // |E1.Z| equal to 1 continue.
                var drawcr = 1;
                var isfirst = false;
                var isnoEIConst = false;
                


                if (drawcr == 0 && Math.Abs(f.ReferenceSystemE1.Z) == 1)
                {
                    return;
                }


                if (!isfirst && Math.Abs(f.ReferenceSystemE1.Z) < 1)
                {
                    return;
                }


                // Frames whose section template is named "NomeSezTravetto" return without drawing.
                if (!isnoEIConst && Collections.Templates[f.SectionTemplateKey].Name == "NomeSezTravetto")
                {

                    return;
                }




                // The value comes from end 1 of the parent when this frame is its first sub-frame
                // and from end 2 when it is its last; sub-frames in between leave cr at 0 and
                // colorfound false.
                var GeomFrame = Collections.GeometryFrames.Get(f.ParentKey).GetAs<GeometryFrame>();
                var colorfound = false;
                double cr = 0;
                if (GeomFrame.FrameKeys.First() == f.Key)
                {
                    // At the first end, the Y component is always accepted, while the other
                    // response types are accepted only when above the map minimum.
                    switch (ModelDrawer.ResponseType)
                    {
                        case ResponseTypeEnum.FrameChordRotationY:
                            cr = GeomFrame.ChordRotation1Y;
                            colorfound = true;
                            break;
                        case ResponseTypeEnum.FrameChordRotationZ:
                            cr = GeomFrame.ChordRotation1Z;
                            if (cr > Patch.MapMinValue)
                            {
                                colorfound = true;
                            }

                            break;
                        case ResponseTypeEnum.FrameChordRotationYRatio:
                            cr = GeomFrame.ChordRotation1YRatio;
                            if (cr > Patch.MapMinValue)
                            {
                                colorfound = true;
                            }

                            break;
                        case ResponseTypeEnum.FrameChordRotationZRatio:
                            cr = GeomFrame.ChordRotation1ZRatio;
                            if (cr > Patch.MapMinValue)
                            {
                                colorfound = true;
                            }

                            break;
                        // Combines the two components as a square root of the sum of squares; for
                        // example, 0.003 and 0.004 give 0.005.
                        case ResponseTypeEnum.FrameChordRotation:
                            cr = Math.Pow(GeomFrame.ChordRotation1Y, 2);
                            cr += Math.Pow(GeomFrame.ChordRotation1Z, 2);
                            cr = Math.Sqrt(cr);
                            if (cr > Patch.MapMinValue)
                            {
                                colorfound = true;
                            }

                            break;
                        case ResponseTypeEnum.FrameChordRotationRatio:
                            cr = Math.Pow(GeomFrame.ChordRotation1YRatio, 2);
                            cr += Math.Pow(GeomFrame.ChordRotation1ZRatio, 2);
                            cr = Math.Sqrt(cr);
                            if (cr > Patch.MapMinValue)
                            {
                                colorfound = true;
                            }

                            break;
                    }
                }
                else if (GeomFrame.FrameKeys.Last() == f.Key)
                {
                    // At the last end, every listed response type is accepted with no minimum
                    // check.
                    switch (ModelDrawer.ResponseType)
                    {
                        case ResponseTypeEnum.FrameChordRotationY:
                            cr = GeomFrame.ChordRotation2Y;
                            colorfound = true;
                            break;
                        case ResponseTypeEnum.FrameChordRotationZ:
                            cr = GeomFrame.ChordRotation2Z;
                            colorfound = true;
                            break;
                        case ResponseTypeEnum.FrameChordRotationYRatio:
                            cr = GeomFrame.ChordRotation2YRatio;
                            colorfound = true;
                            break;
                        case ResponseTypeEnum.FrameChordRotationZRatio:
                            cr = GeomFrame.ChordRotation2ZRatio;
                            colorfound = true;
                            break;
                        case ResponseTypeEnum.FrameChordRotation:
                            cr = Math.Pow(GeomFrame.ChordRotation2Y, 2);
                            cr += Math.Pow(GeomFrame.ChordRotation2Z, 2);
                            cr = Math.Sqrt(cr);
                            colorfound = true;
                            break;
                        case ResponseTypeEnum.FrameChordRotationRatio:
                            cr = Math.Pow(GeomFrame.ChordRotation2YRatio, 2);
                            cr += Math.Pow(GeomFrame.ChordRotation2ZRatio, 2);
                            cr = Math.Sqrt(cr);
                            colorfound = true;
                            break;
                    }
                }


                if (ModelDrawer.UpdateLimits)
                {
                    Patch.SetMapValues(Convert.ToSingle(cr));
                }


                // The sphere is drawn only when a value was accepted and it lies inside the
                // current map range.
                if (colorfound && cr >= Patch.MapMinValue && cr <= Patch.MapMaxValue)
                {
                    var crColor = CustomConverter.GetXNAColorFromValue(cr, Patch.MapMaxValue,
                        Patch.MapMinValue, ColorMode, 5);
                    Sphere.Draw(40f, 4, 4, P[0], crColor);
                }

            }
        }
        #endregion

        #region ComputationOperations

        /// <summary>
        /// Moves a local section-outline point by a small-rotation-free rigid motion: it rotates
        /// the point about local X, then Y, then Z using the angles in Ro, and finally adds the
        /// translation Uo. The result replaces P. For example, Ro = (π/2, 0, 0) turns P = (0, 1, 0)
        /// into (0, 0, 1) before Uo is added.
        /// </summary>
        private static void GetDisplacements(ref Vector3 P, ref Vector3 Uo, ref Vector3 Ro, ReferenceSystem r)
        {
            var Pd1 = new Vector3();
            Pd1.X = P.X;
            Pd1.Y = Operations.Cos(Ro.X, 6) * P.Y - Operations.Sin(Ro.X, 6) * P.Z;
            Pd1.Z = Operations.Cos(Ro.X, 6) * P.Z + Operations.Sin(Ro.X, 6) * P.Y;

            var Pd2 = new Vector3();
            Pd2.X = Operations.Cos(Ro.Y, 6) * Pd1.X + Operations.Sin(Ro.Y, 6) * Pd1.Z;
            Pd2.Y = Pd1.Y;
            Pd2.Z = Operations.Cos(Ro.Y, 6) * Pd1.Z - Operations.Sin(Ro.Y, 6) * Pd1.X;

            var Pd3 = new Vector3();
            Pd3.X = Operations.Cos(Ro.Z, 6) * Pd2.X - Operations.Sin(Ro.Z, 6) * Pd2.Y;
            Pd3.Y = Operations.Cos(Ro.Z, 6) * Pd2.Y + Operations.Sin(Ro.Z, 6) * Pd2.X;
            Pd3.Z = Pd2.Z;

            P = Uo + Pd3;

        }

        /// <summary>
        /// Returns the response of one section, given by index, as a flat rectangle for a
        /// two-dimensional plot. ValX gives the segment's start and end positions along the frame,
        /// ValY gives the outline extent, Val is the mapped value, and color is its map color. The
        /// outputs are set to defaults first, so an early return leaves zero arrays, Val = 0 and
        /// the Wheat color.
        /// </summary>
        public static void GetResponse(Collections Collections, Objects.Frame f, int idFrameSection, out double[] ValX,
            out double[] ValY, out System.Drawing.Color color, out double Val, ResponseTypeEnum ResponseType)
        {
            ValX = new double[4];
            ValY = new double[4];
            Val = 0;
            color = System.Drawing.Color.Wheat;

            var P = new Vector3[2];
            for (var i = 0; i < 2; i++)
            {
                var Ni = Collections.Nodes.Get(f.NodeKeys[i]).GetAs<Node>();
                P[i] = Ni.Point;
            }

            var colorMode = DefaultValues.GetColorModeEnumByResponseTypeEnum(ResponseType);

            var P2 = new Vector3[4];
            var values = new float[4];
            var colors = new Color[4];
            var X1 = 0f;
            var X2 = 0f;
            var length = (P[0] - P[1]).Length();
            var fst = Collections.Templates[f.SectionTemplateKey] as FrameSectionTemplateBase;
            Vector3FCollection Polygon1;
            if (ModelDrawer.FrameSettings.IsExtruded)
            {
                Polygon1 = fst.Polygon(FrameSectionAlignmentEnum.MidleCenter);
            }
            else
            {
                var b = ModelDrawer.ThicknessBold();
                Polygon1 = new Vector3FCollection();
                Polygon1.Collection.Add(new Vector3F("1", 0, -b, -b));
                Polygon1.Collection.Add(new Vector3F("1", 0, b, -b));
                Polygon1.Collection.Add(new Vector3F("1", 0, b, b));
                Polygon1.Collection.Add(new Vector3F("1", 0, -b, b));
            }

            // X1 is the sum of the lengths of the sections before idFrameSection, and X2 also
            // includes that section; for example, lengths 1.0, 1.5, 1.5 and idFrameSection = 1
            // give X1 = 1.0 and X2 = 2.5.
            for (var i = 0; i < idFrameSection; i++)
            {
                var fs = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                X1 += Convert.ToSingle(fs.Length);
            }

            for (var i = 0; i <= idFrameSection; i++)
            {
                var fs = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                X2 += Convert.ToSingle(fs.Length);
            }

            var refsys = f.ReferenceSystemE1;

            if (f.SectionKeys == null)
            {
                return;
            }

            // The same section is used for both ends, so all four values from SetColorMap are
            // equal and values[0] represents the section.
            var fs0 = Collections.FrameSections.Get(f.SectionKeys[idFrameSection]) as FrameSection;
            var fs1 = fs0;

            if (fs0 == null || fs1 == null)
            {
                return;
            }

            var Uo0 = fs0.Status.GetDisplacementsSx();
            var rot0 = fs0.Status.GetRotationsSx();
            var Uo1 = fs1.Status.GetDisplacementsSx();
            var rot1 = fs1.Status.GetRotationsSx();

            SetColorMap(ref values, ref colors, f, fs0, fs1, idFrameSection, idFrameSection, Uo0, Uo1, rot0, rot1,
                Color.Gray, colorMode, ResponseType);

            // The XNA color is converted so that the caller, which works with System.Drawing, can
            // use it directly.
            Val = values[0];
            color = CustomConverter.GetSystemDrawingColorFromXnaColor(colors[0]);

            // The variables named after Y hold the outline's Z extremes and those named after Z
            // hold its Y extremes.
            var minY = Polygon1.Collection.Select(pp => (float)pp.Z).Min();
            var maxY = Polygon1.Collection.Select(pp => (float)pp.Z).Max();
            var minZ = Polygon1.Collection.Select(pp => (float)pp.Y).Min();
            var maxZ = Polygon1.Collection.Select(pp => (float)pp.Y).Max();
            // The points run start, end, end, start, so with ValY the four corners trace the
            // rectangle in order.
            ValX[0] = X1;
            ValX[1] = X2;
            ValX[2] = X2;
            ValX[3] = X1;
            // The test reads ModelDrawer.ResponseType, not the ResponseType argument, and is case
            // sensitive: FrameCurvaturesY or DisplacementY_O select the outline's Y extent, while
            // FrameMy (lowercase y) selects the Z extent.
            if (ModelDrawer.ResponseType.ToString().Contains("Y"))
            {
                ValY[0] = minZ;
                ValY[1] = minZ;
                ValY[2] = maxZ;
                ValY[3] = maxZ;
            }
            else
            {
                ValY[0] = minY;
                ValY[1] = minY;
                ValY[2] = maxY;
                ValY[3] = maxY;
            }

        }

        #endregion

        #region Get

        /// <summary>
        /// Straight-line distance between the two end nodes, computed from the current node points
        /// and not from the cached f.L.
        /// </summary>
        public static float GetLength(Collections Collections, Objects.Frame f)
        {
            var DiffCoord = new Vector3();
            DiffCoord = Collections.Nodes.Collection[f.NodeKeys[0]].Point;
            DiffCoord -= Collections.Nodes.Collection[f.NodeKeys[1]].Point;
            var L = DiffCoord.Length();
            return L;
        }

        #endregion


        /// <summary>
        /// Returns the two end points moved by the first and last sections' local displacements,
        /// rotated to global and multiplied by ScaleFactor. If SectionKeys is null, vectemp is
        /// returned as it is. With OnlyDispl set, the result starts from zero and holds only the
        /// scaled displacements; for example, a first-section displacement of (0, 0, -0.01) with
        /// ScaleFactor 100 gives P[0] = (0, 0, -1).
        /// </summary>
        public static Vector3[] DisplacementsCurrent(Collections collections, Objects.Frame q,
            float ScaleFactor, Vector3[] vectemp, bool OnlyDispl = false)
        {
            if (q.SectionKeys == null)
            {
                return vectemp;
            }

            // A new array is returned, so vectemp itself is never modified.
            var P = new Vector3[2];

            if (!OnlyDispl)
            {
                for (var i = 0; i < 2; i++)
                {
                    P[i] = vectemp[i];
                }
            }

            var fs1 = collections.FrameSections.Get(q.SectionKeys.First()) as FrameSection;
            var fs2 = collections.FrameSections.Get(q.SectionKeys.Last()) as FrameSection;
            P[0] += q.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(fs1.Status.GetDisplacementsSx()) *
                    (ScaleFactor);
            P[1] += q.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(fs2.Status.GetDisplacementsSx()) *
                    (ScaleFactor);
            return P;
        }

        /// <summary>
        /// Returns true when any stored frame has the same node keys as f after both key arrays go
        /// through Operations.OrdinaVettore and are compared element by element. If f is already
        /// stored in Frames, it matches itself.
        /// </summary>
        internal static bool CatchSame(ref Collections Collections, Objects.Frame f)
        {
            int[] nodekeys;
            var frame = new Objects.Frame();
            frame.NodeKeys = Operations.OrdinaVettore(f.NodeKeys);
            foreach (var _obj in Collections.Frames.Collection.Values)
            {
                nodekeys = Operations.OrdinaVettore(_obj.NodeKeys);
                var found = true;
                for (var i = 0; i < _obj.NodeKeys.Length; i++)
                {
                    found &= nodekeys[i] == frame.NodeKeys[i];
                }

                if (found)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes the frame and updates what depends on it: end nodes and connection nodes are
        /// registered in the indirect selection, this frame's slave entries are removed from its
        /// connection nodes, its key is dropped from the parent's frame list, and restraints
        /// attached to it are copied into the indirect selection. If the key is not in Frames,
        /// nothing happens.
        /// </summary>
        internal static void Delete(Collections collections, Objects.Frame _obj)
        {
            if (collections.Frames.Collection.ContainsKey(_obj.Key))
            {
                foreach (var ni in _obj.NodeKeys)
                {
                    if (collections.Nodes.Collection.ContainsKey(ni))
                    {
                        var node = collections.Nodes.Get(ni).GetAs<Node>();
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                    }
                }

                foreach (var ni in _obj.NodeCKeys)
                {
                    if (collections.NodeC.Collection.ContainsKey(ni))
                    {
                        var nodeC = collections.NodeC.Get(ni).GetAs<NodeC>();
                        // Iterates backwards so that RemoveAt does not shift entries that have not
                        // yet been visited.
                        for (var l = nodeC.SlaveElements.Count - 1; l >= 0; l--)
                        {
                            var s = nodeC.SlaveElements[l];
                            if (s.Key == _obj.Key && s.Value == _obj.TypeElem)
                            {
                                nodeC.SlaveElements.RemoveAt(l);
                            }
                        }

                        NodeCOperations.AddNodeCInCollectionsIndirectSelected(collections, nodeC, _obj.TypeElem);
                    }
                }


                if (_obj.ParentTypeElement != ElementTypeEnum.None)
                {
                    var father = collections.TryGetElement(_obj.ParentKey, _obj.ParentTypeElement);
                    if (father != null)
                    {
                        var flist = father.GetFrameKeysList();
                        flist?.Remove(_obj.Key);
                    }
                }


                // Restraints are added under new keys of the indirect selection and remain in
                // collections.Restraints.
                foreach (var rb in collections.Restraints.Collection.Values.Cast<Restraint>()
                    .Where(x => x.ComputationalElementType == _obj.TypeElem &&
                                x.ComputationalElementKey == _obj.Key))
                {
                    var key = ModelSelector.CollectionsIndirectSelected.Restraints.newKey;
                    ModelSelector.CollectionsIndirectSelected.Restraints.Collection.TryAdd(key, rb);
                }

                // The frame is removed last, so the steps above can still read its key and links.
                collections.Frames.RemoveByKey(_obj.Key);
            }
        }


        #region Computing Forces, Moments, ShapeFunctions,...

        /// <summary>
        /// Builds a line load of gamma times dir from the section's material; multiplying by area
        /// happens later, when ComputeStaticLoad handles a Line distribution. For example, gamma 25
        /// and dir (0, 0, -1) give a load of (0, 0, -25), which becomes (0, 0, -2.25) for an area
        /// of 0.09. Returns null when gamma is zero.
        /// </summary>
        public static Element ComputeSelfWeightLoad(Collections Collections, Objects.Frame f, Microsoft.Xna.Framework.Vector3 dir)
        {
            StaticLoad ret = null;

            Collections.Templates.ContainsKey(f.SectionTemplateKey);
            var fst = Collections.Templates[f.SectionTemplateKey] as FrameSectionTemplateBase;
            Collections.Templates.ContainsKey(fst.GetMaterialKey());
            var mat = Collections.Templates[fst.GetMaterialKey()] as MaterialBase;
            var gamma = mat.GetGamma();

            if (gamma != 0)
            {
                var Qp = new Vector3[1];
                // Qp[0] starts as the zero vector, so after the addition it equals gamma times
                // dir.
                Qp[0] += (float)gamma * dir;

                ret = new StaticLoad(LoadDistributionEnum.Line, ElementTypeEnum.Frame,
                    f.Key, Qp, null, null);
            }

            return ret;
        }




        /// <summary>
        /// Adds a static load to the frame's load terms in local coordinates. In the branch taken
        /// when Software.IsHistraSolver() is true, it also adds the flexibility-scaled Q terms and
        /// the equivalent nodal loads in f.P. For the OpenSees solver, only the raw local
        /// components are added to Q. The lock on f.P serializes concurrent loads on the same
        /// frame.
        /// </summary>
        public static void ComputeStaticLoad(ref Collections Collections, Objects.Frame f, StaticLoad SL)
        {
            lock (f.P)
            {
                var P = new Vector3();
                // A point load is used as given, and a line load is multiplied by the section area
                // first; for any other distribution P stays zero, so only the shape-function pass
                // below runs, and it adds nothing.
                switch (SL.Distribution)
                {
                    case LoadDistributionEnum.Point:
                        P = SL.F[0];
                        P = f.ReferenceSystem.GetVector3RotatedToLocalReferenceSystem(P);
                        break;
                    case LoadDistributionEnum.Line:
                        P = Convert.ToSingle(GetArea(Collections, f)) * SL.F[0];
                        P = f.ReferenceSystem.GetVector3RotatedToLocalReferenceSystem(P);
                        break;
                }

                if (Software.IsHistraSolver())
                {
                    var fs = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
                    double f1, f2, f3;

                    // The Timoshenko and Bradevia groups scale by L/EA and L³/EI; the default uses
                    // 1/EA and 1/EI. For example, L = 4 and EA = 1000 give f1 = 0.004 in the first
                    // group and 0.001 otherwise.
                    switch (f.BeamTheory)
                    {
                        case TypeBeamEnum.Timoshenko_Beam:
                        case TypeBeamEnum.Bradevia_flexible:
                        case TypeBeamEnum.Bradevia_flexible_TO_LINEAR_DAMAGE:
                            f1 = f.L / fs.GetEA0();
                            f2 = Math.Pow(f.L, 3) / fs.GetEIy0();
                            f3 = Math.Pow(f.L, 3) / fs.GetEIz0();

                            break;
                        default:
                            f1 = 1 / fs.GetEA0();
                            f2 = 1 / fs.GetEIy0();
                            f3 = 1 / fs.GetEIz0();
                            break;
                    }

                    // Local Y loads are paired with f3 (built from EIz) and local Z loads with f2
                    // (built from EIy).
                    f.Qx1 += P.X * f1;
                    f.Qx2 += P.X * f1;
                    f.Qy1 += P.Y * f3;
                    f.Qy2 += P.Y * f3;
                    f.Qz1 += P.Z * f2;
                    f.Qz2 += P.Z * f2;

                    // Shape functions are recomputed for every section after Q has changed, before
                    // their N values are read below.
                    for (var j = 0; j < f.NSections; j++)
                    {
                        fs = Collections.FrameSections.Get(f.SectionKeys[j]) as FrameSection;
                        f.ComputeShapeFunctions(fs);
                    }

                    for (var i = 0; i < 3; i++)
                    {
                        switch (i)
                        {
                            case 0:
                                f1 = P.X;
                                break;
                            case 1:
                                f1 = P.Y;
                                break;
                            case 2:
                                f1 = P.Z;
                                break;
                            default:
                                f1 = 0.0;
                                break;
                        }

                        // This inner lock is on the object already held by the outer lock; Monitor
                        // locks are reentrant, so this does not block.
                        lock (f.P)
                        {
                            // Equivalent nodal load: for each of the 12 element degrees of
                            // freedom, P[k] gains N(i,k) times the load component times the
                            // section length, summed over all sections with lengths as integration
                            // weights.
                            for (var k = 0; k < 12; k++)
                            {
                                for (var j = 0; j < f.SectionKeys.Count; j++)
                                {
                                    fs = Collections.FrameSections.Get(f.SectionKeys[j]) as FrameSection;
                                    f.P[k] += fs.ReadN(i, k) * f1 * fs.Length;
                                }
                            }
                        }
                    }
                }
                else if (Software.Solver == SolverEnum.OpenSees)
                {
                    // For the OpenSees solver, the same local components go into Q at both ends
                    // without scaling, and f.P is not touched.
                    f.Qx1 += P.X;
                    f.Qx2 += P.X;
                    f.Qy1 += P.Y;
                    f.Qy2 += P.Y;
                    f.Qz1 += P.Z;
                    f.Qz2 += P.Z;
                }
                
            }
        }

        /// <summary>
        /// Overwrites f.P[8] and f.P[9] with the integral of the per-section load pn, weighted by
        /// shape-function row 0 and by section length. pn needs one entry per section, and the
        /// other entries of f.P are left as they were.
        /// </summary>
        public static void ComputeExternalLoad(Collections coll_, Objects.Frame f, double[] pn)
        {
            f.P[8] = (0.0);
            f.P[9] = (0.0);

            for (var j = 0; j < f.NSections; j++)
            {
                var fs = coll_.FrameSections.Get(f.SectionKeys[j]) as FrameSection;
                f.ComputeShapeFunctions(fs);
                f.P[8] += fs.ReadN(0, 8) * pn[j] * fs.Length;
                f.P[9] += fs.ReadN(0, 9) * pn[j] * fs.Length;
            }
        }

        /// <summary>
        /// Combines every item of the line load's template into one resultant vector and returns it
        /// as a Point-distributed static load on this frame. Each item contributes its combination
        /// coefficient times its value times a direction. If the template is missing, a warning is
        /// logged and null is returned.
        /// </summary>
        internal static Element ComputeLineLoad(Collections Collections, Objects.Frame f, LineLoadElement l, Analysis an,
            LoadCombination loadComb, int subLoadCombinationKey,
            SortedList<int, LoadCombination> LoadCombinations,
            SortedList<int, LoadCondition> LoadConditions,
            SortedList<int, LoadTemplate> LoadTemplates, bool isSeismicAnalysis, Microsoft.Xna.Framework.Vector3 dirAnalisi)
        {
            var qp = new Microsoft.Xna.Framework.Vector3[1];
            LoadTemplate loadtmpl = null;
            if (LoadTemplates.ContainsKey(l.IdLoadTemplate))
            {
                loadtmpl = LoadTemplates[l.IdLoadTemplate];
            }
            else
            {
                Logger.Log("Warning 100 in QuadOperations>ComputeLineLoad: LoadTemplateDBClass not found", DebugLevel.Medium);
                return null;
            }

            foreach (var LoadtemplateItem in loadtmpl.LoadtemplateItemList.Values)
            {
                // The LoadConditions indexer throws if an item refers to a condition that is not
                // in the list.
                var loadcnd = LoadConditions[LoadtemplateItem.IdLoadCondition];

                var dir = LoadtemplateItem.Dir(f);
                // In a non-seismic analysis each item keeps its own direction; in a seismic
                // analysis every item uses the analysis direction passed in.
                if (!isSeismicAnalysis)
                {
                    dirAnalisi = dir;
                }

                var pn = LoadTemplateManager.GetCoefficient(loadComb, subLoadCombinationKey, loadcnd, LoadtemplateItem) * LoadtemplateItem.LoadValue * dirAnalisi;
                // ComputeMassNodalForce receives pn by reference and may change it before it is
                // summed.
                LoadTemplateManager.ComputeMassNodalForce(ref pn, an, loadcnd);

                qp[0] += pn;
            }

            // The load is tagged as Point, so ComputeStaticLoad uses the vector as it is, without
            // multiplying by the area.
            var sl = new StaticLoad(LoadDistributionEnum.Point, ElementTypeEnum.Frame, f.Key, qp, null, null);
            qp = null;
            return sl;
        }

        /// <summary>
        /// Volume is the template area times the cached f.L, so it is zero until the length has
        /// been set.
        /// </summary>
        private static double GetVolume(Collections Collections, Objects.Frame f)
        {
            var t = Collections.Templates[f.SectionTemplateKey] as FrameSectionTemplateBase;
            var A = t.GetA();
            var Volume = A * f.L;
            return Volume;
        }

        public static double GetArea(Collections Collections, Objects.Frame f)
        {
            var t = Collections.Templates[f.SectionTemplateKey] as FrameSectionTemplateBase;
            return t.GetA();
        }

        /// <summary>
        /// Resets the frame and its sections for a new analysis: internal displacements, then frame
        /// status, then discontinuity parameters, then every section.
        /// </summary>
        public static void SetInitial(Collections Collections, Objects.Frame f)
        {
            f.InitUint();
            f.Status.SetInitial(f);

            f.InitDiscontinuityParameters();
            for (var i = 0; i < f.NSections; i++)
            {
                var fs = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                fs.SetInitial();
            }
        }

        #endregion

        #region Plastic methods

        /// <summary>
        /// Maps each of the 12 element degrees of freedom to the reference-system axis index that
        /// ComputeAff reads; values outside 0 to 11 give 0.
        /// </summary>
        public static int GetIndexDirGdl(int i)
        {
            var idx = 0;
            switch (i)
            {
                case 0:
                    idx = 1;
                    break;
                case 1:
                    idx = 2;
                    break;
                case 2:
                    idx = 1;
                    break;
                case 3:
                    idx = 2;
                    break;
                case 4:
                    idx = 2;
                    break;
                case 5:
                    idx = 1;
                    break;
                case 6:
                    idx = 2;
                    break;
                case 7:
                    idx = 1;
                    break;
                case 8:
                    idx = 0;
                    break;
                case 9:
                    idx = 0;
                    break;
                case 10:
                    idx = 0;
                    break;
                case 11:
                    idx = 0;
                    break;
            }

            return idx;
        }

        /// <summary>
        /// Gives the offset (0 or 3) that ComputeAff adds to the component index when it reads a
        /// connection node's Aff entries for each element degree of freedom.
        /// </summary>
        public static int GetTrasv(int i)
        {
            var TrasvI = 0;
            switch (i)
            {
                case 0:
                    TrasvI = 0;
                    break;
                case 1:
                    TrasvI = 3;
                    break;
                case 2:
                    TrasvI = 0;
                    break;
                case 3:
                    TrasvI = 3;
                    break;
                case 4:
                    TrasvI = 0;
                    break;
                case 5:
                    TrasvI = 3;
                    break;
                case 6:
                    TrasvI = 0;
                    break;
                case 7:
                    TrasvI = 3;
                    break;
                case 8:
                    TrasvI = 0;
                    break;
                case 9:
                    TrasvI = 0;
                    break;
                case 10:
                    TrasvI = 3;
                    break;
                case 11:
                    TrasvI = 3;
                    break;
            }

            return TrasvI;
        }

        /// <summary>
        /// Gives the end node (0 = first, 1 = second) whose connection node supplies the afference
        /// for each element degree of freedom.
        /// </summary>
        public static int GetIdNodo(int i)
        {
            var idNodo = 0;
            switch (i)
            {
                case 0:
                    idNodo = 0;
                    break;
                case 1:
                    idNodo = 0;
                    break;
                case 2:
                    idNodo = 1;
                    break;
                case 3:
                    idNodo = 1;
                    break;
                case 4:
                    idNodo = 0;
                    break;
                case 5:
                    idNodo = 0;
                    break;
                case 6:
                    idNodo = 1;
                    break;
                case 7:
                    idNodo = 1;
                    break;
                case 8:
                    idNodo = 0;
                    break;
                case 9:
                    idNodo = 1;
                    break;
                case 10:
                    idNodo = 0;
                    break;
                case 11:
                    idNodo = 1;
                    break;
            }

            return idNodo;
        }

        #endregion

        #region Interaction Frame-NonLin starting from Histra


        /// <summary>
        /// Looks only at the first section's type.
        /// </summary>
        private static bool IsElasticOmogeneo(Collections Collections, Objects.Frame f)
        {
            var fs = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
            return fs.FrameSectionType == FrameSectionTypeEnum.Elastic_2D;
        }

        /// <summary>
        /// Integrates the element force increment: F[s] is the sum over sections and over the four
        /// section components of B(i,s) times DeltaForces[i] times the section length. The result
        /// is a new 12-entry array and the frame is not changed.
        /// </summary>
        public static double[] ComputeElementForces(Collections Collections, Objects.Frame f)
        {
            var F = new double[12];
            for (var j = 0; j < f.NSections; j++)
            {
                var fs = Collections.FrameSections.Get(f.SectionKeys[j]) as FrameSection;
                for (var s = 0; s < 12; s++)
                {
                    for (var i = 0; i < 4; i++)
                    {
                        F[s] += fs.ReadB(i, s) * fs.Status.DeltaForces[i] * fs.Length;
                    }
                }
            }

            return F;
        }


        /// <summary>
        /// Without interfaces, section deformations come from the frame's B matrix; with
        /// interfaces, they come from differences of segment displacements.
        /// </summary>
        public static void ComputeSectionDeformations(Objects.Frame f, FrameSection sec, int index)
        {
            if (f.NI == 0)
            {
                ComputeSectionDeformations_FreeFrame(f, sec);
            }
            else
            {
                ComputeSectionDeformations_InteractFrame(f, sec, index);
            }
        }

        /// <summary>
        /// Overwrites each of the four section deformation increments with row i of B times the
        /// frame's 12-entry dU.
        /// </summary>
        public static void ComputeSectionDeformations_FreeFrame(Objects.Frame f, FrameSection sec)
        {
            for (var i = 0; i < 4; i++)
            {
                sec.Status.DeltaDeformations[i] = 0.0;
                for (var j = 0; j < 12; j++)
                {
                    sec.Status.DeltaDeformations[i] += sec.ReadB(i, j) * f.Status.dU[j];
                }
            }
        }


        /// <summary>
        /// Each deformation is the difference of the segment's end increments divided by the
        /// segment length. Option 0 (plane-1 rotations) fills component 2, option 1 (plane-2
        /// rotations) fills component 1, option 2 (axial) fills component 0 and option 3 (torsion)
        /// fills component 3; for example, rotations 0.001 and 0.003 over a 2-unit segment give
        /// 0.001.
        /// </summary>
        public static void ComputeSectionDeformations_InteractFrame(Objects.Frame f, FrameSection sec, int index)
        {
            var gdl = new int[4];
            var du = new double[2];
            Computegdlsegmant(ref gdl, index, f.NSections);
            du = ComputeSegmentDisp(ref f, index, gdl, 0);
            sec.Status.DeltaDeformations[2] = (du[1] - du[0]) / GetLSegment(ref f, index);
            du = ComputeSegmentDisp(ref f, index, gdl, 1);
            sec.Status.DeltaDeformations[1] = (du[1] - du[0]) / GetLSegment(ref f, index);
            du = ComputeSegmentDisp(ref f, index, gdl, 2);
            sec.Status.DeltaDeformations[0] = (du[1] - du[0]) / GetLSegment(ref f, index);
            du = ComputeSegmentDisp(ref f, index, gdl, 3);
            sec.Status.DeltaDeformations[3] = (du[1] - du[0]) / GetLSegment(ref f, index);
        }


        /// <summary>
        /// Builds the frame's afference list, one entry per element degree of freedom, from the
        /// afference of its two connection nodes. For each degree of freedom, it takes the local
        /// axis chosen by GetIndexDirGdl and, for each global component whose coordinate on that
        /// axis exceeds 1e-6, copies the node's entries with their alfa scaled by that coordinate.
        /// If a connection node is missing, the error is logged and f.Aff is left as it was. The
        /// returned value is always 0.
        /// </summary>
        public static int ComputeAff(Collections Collections, ref Objects.Frame f, int gdl)
        {
            int i, j, t;
            var idNodo = 0;
            var FAG = 0;
            var retry = true;
            var fnc = new NodeC[2];
            for (i = 0; i < f.NodeCKeys.Length; i++)
            {
                var k = f.NodeCKeys[i];
                if (Collections.NodeC.Collection.ContainsKey(k))
                {
                    fnc[i] = Collections.NodeC.Get(k).GetAs<NodeC>();
                }
                else
                {
                    retry = false;
                    Logger.Log("Error in FrameOperations.ComputeAff: NodeC not found (Key = " + k, DebugLevel.Low);
                }
            }

            if (!retry)
            {
                return FAG;
            }


            // The list is sized by GetDimAffTot and filled with nulls; only the first 12 slots are
            // assigned below.
            f.Aff = new List<AfferenceMatrix>(
                Enumerable.Repeat<AfferenceMatrix>(null, f.GetDimAffTot()));
            for (i = 0; i < 12; i++)
            {
                var Idir = GetIndexDirGdl(i);
                var Trasv = GetTrasv(i);
                idNodo = GetIdNodo(i);
                var fn = fnc[idNodo];
                var Aff_step = new double[3];
                var Aff_Mod = 0;
                var count = 0;
                for (t = 0; t < 3; t++)
                {
                    Aff_step[t] = f.ReferenceSystem.GetVersorCoordinate(Idir, t);
                    if (Math.Abs(Aff_step[t]) > 0.000001)
                        Aff_Mod += fn.Aff[t + Trasv].N;
                }

                f.Aff[i] = new AfferenceMatrix();
                // For example, an axis (0.6, 0.8, 0) copies the component-0 entries with alfa
                // times 0.6 and the component-1 entries with alfa times 0.8, and skips component
                // 2.
                for (t = 0; t < 3; t++)
                    if (Math.Abs(Aff_step[t]) > 0.000001)
                    {
                        for (j = 0; j < fn.Aff[t + Trasv].N; j++)
                        {
                            f.Aff[i].Add_Gdl(fn.Aff[t + Trasv].Read_Gdl(j));
                            f.Aff[i].Add_Alfa(fn.Aff[t + Trasv].Read_Alfa(j) * Aff_step[t]);
                        }
                    }
            }

            return FAG;
        }

        /// <summary>
        /// Leaves in K_old the change in stiffness: it stores the negative of the current upper
        /// triangle, recomputes K with alfa = 1, then adds the new values, so each entry ends up as
        /// new minus old. Only entries with j &gt;= i over 12 + 6·NI rows are set.
        /// </summary>
        public static int ComputeK(Collections Collections, ref Objects.Frame f, ref MatrixBase K_old)
        {
            int i, j;
            for (i = 0; i < 12 + 6 * f.NI; i++)
            {
                for (j = i; j < 12 + 6 * f.NI; j++)
                {
                    K_old.Set(i, j, -f.Status.K.Read(i, j));
                }
            }

            ComputeK(Collections, ref f, 1);
            for (i = 0; i < 12 + 6 * f.NI; i++)
            {
                for (j = i; j < 12 + 6 * f.NI; j++)
                {
                    K_old.Set(i, j, K_old.Read(i, j) + f.Status.K.Read(i, j));
                }
            }

            return 0;
        }


        /// <summary>
        /// Rebuilds the stiffness of a frame connected to an interface, using only its first
        /// interface key. The steps must run in this order: matrices are zeroed, the blocks are
        /// filled (torsion before springs, because springs add K22_tors into K22_p2), and static
        /// condensation runs last so it sees every block. A frame with no interface keys, or whose
        /// interface is not in the collection, is left unchanged.
        /// </summary>
        public static void ComputeKFrameInteraction(Collections Collections, ref Objects.Frame f)
        {
            if (f.InterfaceKeys.Count == 0) return;
            var key = f.InterfaceKeys.First();

            if (Collections.InterfacesMF.Collection.ContainsKey(key))
            {
                // Index 0 places the interface block at the first six rows of K.
                var cnt = 0;
                var Inter = Collections.InterfacesMF
                    .Get(f.InterfaceKeys.First()).GetAs<InterfaceMF>();
                SetZeroMatricies(ref f);
                ComputeKFlessInt(ref f, ref Inter, cnt);
                ComputeKAssFrameInteraction(Collections, ref f, ref Inter);
                ComputeKTorsFrameInteraction(Collections, ref f, ref Inter);
                ComputeKFlessFrameInteraction(Collections, ref f, ref Inter);
                ComputeKSpringInterface(ref f, ref Inter, Inter.H);
                ComputeKSlidOutPlanIntFlessFrame(ref f, ref Inter, 0);
                ComputeKSlidIntAssFrame(ref f, ref Inter, 0);
                StaticCondensation(ref f, cnt);
            }
        }

        /// <summary>
        /// Adds the interface springs to the internal-DOF blocks. For each spring column j, it sums
        /// over the rows the tangent stiffness K, -K·e and K·e², where e is the spring
        /// eccentricity; for example, two rows with K = 100 and e = ±0.1 give 200, 0 and 2. The
        /// spring count is used as the block offset, and AssembleK22 reads the same blocks at
        /// NSections-1, so the two counts must agree for the blocks to line up.
        /// </summary>
        private static void ComputeKSpringInterface(ref Objects.Frame f, ref InterfaceMF II, double H)
        {
            double Ki = 0, Ki_rot_X = 0, Ki_X = 0;

            for (var j = 0; j < II.Nspring; j++)
            {
                Ki = 0;
                Ki_rot_X = 0;
                Ki_X = 0;
                for (var i = 0; i < II.Nrow; i++)
                {
                    Ki += II.Trasv[II.idx(i, j)].K_tang; // K
                    Ki_rot_X -= II.Trasv[II.idx(i, j)].K_tang * II.EccSpring(i, j); // KX
                    Ki_X += II.Trasv[II.idx(i, j)].K_tang * II.EccSpring(i, j) * II.EccSpring(i, j); // KXX
                }

                f.Status.K22_p2.Set(2 * j, 2 * j, f.Status.K22_p2.Read(2 * j, 2 * j) + Ki);
                f.Status.K22_p2.Set(2 * j, 2 * II.Nspring + j,
                    f.Status.K22_p2.Read(2 * j, 2 * II.Nspring + j) + Ki_rot_X);
                f.Status.K22_p2.Set(2 * II.Nspring + j, 2 * II.Nspring + j,
                    f.Status.K22_p2.Read(2 * II.Nspring + j, 2 * II.Nspring + j) + Ki_X);
            }

            // Copies the torsional block into K22_p2 starting at row and column 2·Nspring;
            // AssembleK22 later moves that block to the torsion rows of K22Inv.
            for (var j1 = 0; j1 < II.Nspring; j1++)
            {
                for (var j2 = j1; j2 < II.Nspring; j2++)
                {
                    f.Status.K22_p2.Set(2 * II.Nspring + j1, 2 * II.Nspring + j2,
                        f.Status.K22_p2.Read(2 * II.Nspring + j1, 2 * II.Nspring + j2) +
                        f.Status.K22_tors.Read(j1, j2));
                }
            }

            // Out-of-plane sliding adds K·H² to the torsional diagonal, and in-plane sliding adds
            // K·H² to the odd rows 1 + 2i.
            for (var i = 0; i < II.Nspring; i++)
            {
                f.Status.K22_p2.Set(2 * II.Nspring + i, 2 * II.Nspring + i,
                    f.Status.K22_p2.Read(2 * II.Nspring + i, 2 * II.Nspring + i) +
                    II.SlidOutPlan[i].K_tang * H * H);
            }

            for (var i = 0; i < II.Nspring; i++)
            {
                f.Status.K22_p2.Set(1 + (2 * i), 1 + (2 * i),
                    f.Status.K22_p2.Read(1 + (2 * i), 1 + (2 * i)) + II.Slid[i].K_tang * H * H);
            }

            for (var i = 0; i < II.Nspring; i++)
            {
                f.Status.K22_p3.Set(2 * i, 2 * i, f.Status.K22_p3.Read(2 * i, 2 * i) + II.SlidOutPlan[i].K_tang);
            }


            // Single-column coupling terms between the sliding springs and the torsion and flexure
            // rows, proportional to K·H.
            for (var i = 0; i < II.Nspring; i++)
            {
                f.Status.K22_SlidOpTor.Set(i, 0, -II.SlidOutPlan[i].K_tang * H);
                f.Status.K22_SlidFless12.Set(i, 0, II.Slid[i].K_tang * H);
            }

            for (var i = 0; i < II.Nspring; i++)
            {
                f.Status.K12_SlidOpTor.Set(0, i, II.SlidOutPlan[i].K_tang * H * II.Getdj(0, i) / II.Length);
                f.Status.K12_SlidOpTor.Set(1, i, II.SlidOutPlan[i].K_tang * H * II.Getdi(0, i) / II.Length);
            }

            for (var i = 0; i < II.Nspring; i++)
            {
                f.Status.K12_SlidFless12.Set(1 + (2 * i), 0, -II.Slid[i].K_tang * H);
            }
        }


        /// <summary>
        /// Fills the interface block of K (rows 6·index to 6·index + 2, upper triangle only) by
        /// summing each spring's tangent stiffness weighted by dj/L, di/L and the eccentricity over
        /// all rows and springs. It then fills the three K12_I rows that couple this block to each
        /// spring's flexure and torsion columns.
        /// </summary>
        private static void ComputeKFlessInt(ref Objects.Frame f, ref InterfaceMF II, int index)
        {
            double Ki, Kij, Kij_idi, Kij_idi_X, Ki_rot_X, Ki_X, Kij_X;
            Ki = 0;
            Kij = 0;
            Kij_idi = 0;
            Kij_idi_X = 0;
            Ki_rot_X = 0;
            Ki_X = 0;
            Kij_X = 0;
            for (var i = 0; i < II.Nrow; i++)
            {
                for (var j = 0; j < II.Nspring; j++)
                {
                    Kij += II.Trasv[II.idx(i, j)].K_tang * (II.Getdj(i, j) / II.Length) *
                          (II.Getdj(i, j) / II.Length);
                    Kij_idi += II.Trasv[II.idx(i, j)].K_tang * (II.Getdj(i, j) / II.Length) *
                               (II.Getdi(i, j) / II.Length);
                    Ki_rot_X -= II.Trasv[II.idx(i, j)].K_tang * (II.Getdj(i, j) / II.Length) *
                                II.EccSpring(i, j);

                    Kij_X += II.Trasv[II.idx(i, j)].K_tang * (II.Getdi(i, j) / II.Length) *
                            (II.Getdi(i, j) / II.Length);
                    Kij_idi_X -= II.Trasv[II.idx(i, j)].K_tang * (II.Getdi(i, j) / II.Length) *
                                 II.EccSpring(i, j);
                    Ki_X += II.Trasv[II.idx(i, j)].K_tang * II.EccSpring(i, j) * II.EccSpring(i, j);
                }
            }

            f.Status.K.Set(0 + 6 * index, 0 + 6 * index, Kij);
            f.Status.K.Set(0 + 6 * index, 1 + 6 * index, Kij_idi);
            f.Status.K.Set(0 + 6 * index, 2 + 6 * index, Ki_rot_X);
            f.Status.K.Set(1 + 6 * index, 1 + 6 * index, Kij_X);
            f.Status.K.Set(1 + 6 * index, 2 + 6 * index, Kij_idi_X);
            f.Status.K.Set(2 + 6 * index, 2 + 6 * index, Ki_X);

            double Kij_ass = 0, Kij_Vert = 0, Ki_rot_out = 0, Ki_rot_in = 0;
            for (var i = 0; i < 3; i++)
            {
                for (var j = 0; j < II.Nspring; j++)
                {
                    Kij_ass = 0;
                    if (i == 0) //DX
                    {
                        for (var k = 0; k < II.Nrow; k++)
                        {
                            Kij_ass -= II.Trasv[II.idx(k, j)].K_tang * II.Getdj(k, j) / II.Length;
                        }
                    }
                    else if (i == 1) //DY
                    {
                        for (var k = 0; k < II.Nrow; k++)
                        {
                            Kij_ass -= II.Trasv[II.idx(k, j)].K_tang * II.Getdi(k, j) / II.Length;
                        }
                    }
                    else if (i == 2) //DZ
                    {
                        for (var k = 0; k < II.Nrow; k++)
                        {
                            Kij_ass += II.Trasv[II.idx(k, j)].K_tang * II.EccSpring(k, j);
                        }
                    }

                    // Column 2j holds the coupling with the spring's flexure DOF, and column
                    // 2·Nspring + j holds the coupling with its torsion DOF.
                    f.Status.K12_I.Set(i, 2 * j, Kij_ass);
                    Kij_ass = 0;
                    if (i == 0) //DX
                    {
                        for (var k = 0; k < II.Nrow; k++)
                        {
                            Kij_ass += II.Trasv[II.idx(k, j)].K_tang * II.Getdj(k, j) / II.Length *
                                       II.EccSpring(k, j);
                        }
                    }
                    else if (i == 1) //DY
                    {
                        for (var k = 0; k < II.Nrow; k++)
                        {
                            Kij_ass += II.Trasv[II.idx(k, j)].K_tang * II.Getdi(k, j) / II.Length *
                                       II.EccSpring(k, j);
                        }
                    }
                    else if (i == 2) //ROTZ
                    {
                        for (var k = 0; k < II.Nrow; k++)
                        {
                            Kij_ass -= II.Trasv[II.idx(k, j)].K_tang * II.EccSpring(k, j) * II.EccSpring(k, j);
                        }
                    }

                    f.Status.K12_I.Set(i, 2 * II.Nspring + j, Kij_ass);
                }
            }
        }

        /// <summary>
        /// Adds out-of-plane sliding stiffness, using first-row geometry only, to K at local
        /// positions 4 and 5 of the block selected by index, and fills rows 4 and 5 of K12_p3 with
        /// its coupling to each spring.
        /// </summary>
        private static void ComputeKSlidOutPlanIntFlessFrame(ref Objects.Frame f, ref InterfaceMF II, int index)
        {
            double Kij_ass;
            double Kij_rot_y = 0, Kij_rot_idi_y = 0, Kij_rot_z = 0;
            Kij_rot_y = 0;
            Kij_rot_z = 0;
            for (var k = 0; k < II.Nspring; k++)
            {
                Kij_rot_y += II.SlidOutPlan[k].K_tang * (II.Getdj(0, k) / II.Length) * (II.Getdj(0, k) / II.Length);
                Kij_rot_idi_y += II.SlidOutPlan[k].K_tang * (II.Getdj(0, k) / II.Length) * (II.Getdi(0, k) / II.Length);
                Kij_rot_z += II.SlidOutPlan[k].K_tang * (II.Getdi(0, k) / II.Length) * (II.Getdi(0, k) / II.Length);
            }

            UpdateKOP(ref f, 4, 4, index, Kij_rot_y);
            UpdateKOP(ref f, 4, 5, index, Kij_rot_idi_y);
            UpdateKOP(ref f, 5, 5, index, Kij_rot_z);


            for (var i = 0; i < 2; i++)

            {
                for (var j = 0; j < II.Nspring; j++)
                {
                    Kij_ass = 0;
                    if (i == 0) //ROTX
                    {
                        Kij_ass -= II.SlidOutPlan[j].K_tang * (II.Getdj(0, j) / II.Length);
                    }
                    else if (i == 1) //ROTY
                    {
                        Kij_ass -= II.SlidOutPlan[j].K_tang * (II.Getdi(0, j) / II.Length);
                    }

                    f.Status.K12_p3.Set(4 + i, 2 * j, Kij_ass);
                }
            }
        }

        /// <summary>
        /// Places the total in-plane sliding stiffness on the block's axial-slide diagonal (local
        /// position 3) and the per-spring negatives in row 2 of K12_ass.
        /// </summary>
        private static void ComputeKSlidIntAssFrame(ref Objects.Frame f, ref InterfaceMF II, int index)
        {
            double Ki = 0;

            Ki = 0;
            for (var i = 0; i < II.Nspring; i++)
            {
                Ki += II.Slid[i].K_tang;
            }

            f.Status.K.Set(0 + 6 * index + 3, 0 + 6 * index + 3, Ki);


            for (var i = 0; i < II.Nspring; i++)
            {
                f.Status.K12_ass.Set(2, i, -II.Slid[i].K_tang);
            }
        }

        /// <summary>
        /// Builds the axial chain of the internal nodes: end springs of EA/L1 on the frame's two
        /// axial rows and a tridiagonal K22_ass over the NSections-1 internal nodes, then adds each
        /// sliding spring to the diagonal. L1 is half a segment and L2 a full segment; for example,
        /// L = 6 and NSections = 4 give L1 = 1 and L2 = 2.
        /// </summary>
        public static void ComputeKAssFrameInteraction(Collections Collections, ref Objects.Frame f,
            ref InterfaceMF II)
        {
            f.Status.K12_ass.SetZero();
            f.Status.K22_ass.SetZero();
            var L1 = 0.5 * f.L / (f.NSections - 1);
            var L2 = f.L / (f.NSections - 1);
            var S_i_Minus = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
            var S_i = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
            
            f.Status.K.Set(6 * f.NI + 8, 6 * f.NI + 8, S_i.GetEA() / L1);
            f.Status.K.Set(6 * f.NI + 8 + 1, 6 * f.NI + 8 + 1, S_i.GetEA() / L1);
            f.Status.K12_ass.Set(0, 0, -S_i.GetEA() / L1);
            f.Status.K12_ass.Set(1, f.NSections - 1 - 1, -S_i_Minus.GetEA() / L1);
            for (var i = 0; i < f.NSections - 1; i++)
            {
                if (i == 0) //prima stazione
                {
                    S_i_Minus = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
                    S_i = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
                    f.Status.K22_ass.Set(0, 0, S_i.GetEA() / L1 + S_i_Minus.GetEA() / L2);
                    f.Status.K22_ass.Set(0, 1, -S_i_Minus.GetEA() / L2);
                }
                else if (i == f.NSections - 2) //ultima stazione prima dell'ultima
                {
                    S_i_Minus = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
                    S_i = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
                    f.Status.K22_ass.Set(i, i, S_i.GetEA() / L1 + S_i_Minus.GetEA() / L2);
                    f.Status.K22_ass.Set(i, i - 1, -S_i_Minus.GetEA() / L2);
                }
                else //corrente
                {
                    f.Status.K22_ass.Set(i, i, S_i.GetEA() / L2 + S_i_Minus.GetEA() / L2);
                    f.Status.K22_ass.Set(i, i - 1, -S_i.GetEA() / L2);
                    f.Status.K22_ass.Set(i, i + 1, -S_i_Minus.GetEA() / L2);
                }
            }


            for (var i = 0; i < II.Nspring; i++)
            {
                f.Status.K22_ass.Set(i, i, f.Status.K22_ass.Read(i, i) + II.Slid[i].K_tang);
            }
        }

        /// <summary>
        /// Same layout as the axial chain, but with GJt and the frame's two torsion rows at 6·NI +
        /// 10 and 6·NI + 11.
        /// </summary>
        public static void ComputeKTorsFrameInteraction(Collections Collections, ref Objects.Frame f,
            ref InterfaceMF II)
        {
            f.Status.K12_tors.SetZero();
            f.Status.K22_tors.SetZero();
            var L1 = 0.5 * f.L / (f.NSections - 1);
            var L2 = f.L / (f.NSections - 1);
            var S_i_Minus = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
            var S_i = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
            

            f.Status.K.Set(6 * f.NI + 8 + 2, 6 * f.NI + 8 + 2, S_i.GetGJt() / L1);
            f.Status.K.Set(6 * f.NI + 8 + 2 + 1, 6 * f.NI + 8 + 2 + 1, S_i.GetGJt() / L1);
            f.Status.K12_tors.Set(0, 0, -S_i.GetGJt() / L1);
            f.Status.K12_tors.Set(1, f.NSections - 1 - 1, -S_i_Minus.GetGJt() / L1);
            for (var i = 0; i < f.NSections - 1; i++)
            {
                if (i == 0) //prima stazione
                {
                    S_i_Minus = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
                    S_i = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
                    f.Status.K22_tors.Set(0, 0, S_i.GetGJt() / L1 + S_i_Minus.GetGJt() / L2);
                    f.Status.K22_tors.Set(0, 1, -S_i_Minus.GetGJt() / L2);
                }
                else if (i == f.NSections - 2) //ultima stazione prima dell'ultima
                {
                    S_i_Minus = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
                    S_i = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
                    f.Status.K22_tors.Set(i, i, S_i.GetGJt() / L1 + S_i_Minus.GetGJt() / L2);
                    f.Status.K22_tors.Set(i, i - 1, -S_i_Minus.GetGJt() / L2);

                }
                else //corrente
                {
                    f.Status.K22_tors.Set(i, i, S_i.GetGJt() / L2 + S_i_Minus.GetGJt() / L2);
                    f.Status.K22_tors.Set(i, i - 1, -S_i.GetGJt() / L2);
                    f.Status.K22_tors.Set(i, i + 1, -S_i_Minus.GetGJt() / L2);
                }
            }
        }


        /// <summary>
        /// For each section and each plane (0 uses EIz, 1 uses EIy), builds a 4×4 beam segment
        /// matrix over that segment's length and adds it into the frame, K12 and K22 blocks. Kflex
        /// can be reused because ComputeflessSegment rewrites every upper entry on each call. EI is
        /// read from the first section.
        /// </summary>
        public static void ComputeKFlessFrameInteraction(Collections Collections, ref Objects.Frame f,
            ref InterfaceMF II)
        {
            var Kflex = new MatrixBase(true,4, 4);
            for (var i = 0; i < f.NSections; i++)
            {
                var fs = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
                for (var j = 0; j < 2; j++)
                {
                    var L = GetLSegment(ref f, i);
                    var EI = GetEICurrentPlan(fs, j);
                    ComputeflessSegment(ref Kflex, EI, L, j);
                    AssembleflessSegment(ref f, ref Kflex, j, i);
                }
            }
        }

        /// <summary>
        /// Copies the separate blocks into one 6N × 6N matrix K22Inv, with N = NSections-1. Rows 0
        /// to 2N hold plane-1 flexure, 2N to 4N plane-2 flexure, 4N to 5N axial and 5N to 6N
        /// torsion. It also adds the symmetric couplings between flexure and torsion and between
        /// sliding and the axial and flexure rows. The matrix is zeroed first, so entries not
        /// written here stay zero.
        /// </summary>
        public static void AssembleK22(ref Objects.Frame f)
        {
            int i, j;
            var NNodes = f.NSections - 1;
            f.Status.K22Inv.SetZero(6 * NNodes,6 * NNodes);
            for (i = 0; i < 2 * NNodes; i++)
            {
                for (j = 0; j < 2 * NNodes; j++)
                {
                    f.Status.K22Inv.SetReal(i, j, f.Status.K22_p2.Read(i, j));
                }
            }

            for (i = 0; i < 2 * NNodes; i++)
            {
                for (j = 0; j < 2 * NNodes; j++)
                {
                    f.Status.K22Inv.SetReal(2 * NNodes + i, 2 * NNodes + j, f.Status.K22_p3.Read(i, j));
                }
            }

            for (i = 0; i < NNodes; i++)
            {
                for (j = 0; j < NNodes; j++)
                {
                    f.Status.K22Inv.SetReal(4 * NNodes + i, 4 * NNodes + j, f.Status.K22_ass.Read(i, j));
                }
            }

            for (i = 0; i < NNodes; i++)
            {
                for (j = 0; j < NNodes; j++)
                {
                    f.Status.K22Inv.SetReal(5 * NNodes + i, 5 * NNodes + j,
                        f.Status.K22_p2.Read(2 * NNodes + i, 2 * NNodes + j));
                }
            }

            for (i = 0; i < 2 * NNodes; i++)
            {
                for (j = 0; j < NNodes; j++)
                {
                    f.Status.K22Inv.SetReal(i, 5 * NNodes + j, f.Status.K22_p2.Read(i, 2 * NNodes + j));
                    f.Status.K22Inv.SetReal(5 * NNodes + j, i, f.Status.K22_p2.Read(i, 2 * NNodes + j));
                }
            }

            for (i = 0; i < NNodes; i++)
            {
                var ja = 2 * NNodes + 2 * i;
                var jb = 5 * NNodes + i;
                f.Status.K22Inv.SetReal(ja, jb, f.Status.K22_SlidOpTor.Read(i, 0));
                f.Status.K22Inv.SetReal(jb, ja, f.Status.K22_SlidOpTor.Read(i, 0));
                ja = 4 * NNodes + i;
                jb = 2 * i + 1;
                f.Status.K22Inv.SetReal(ja, jb, f.Status.K22_SlidFless12.Read(i, 0));
                f.Status.K22Inv.SetReal(jb, ja, f.Status.K22_SlidFless12.Read(i, 0));
            }
        }

        /// <summary>
        /// Reads entry (i, j) of the 18 × 6N coupling matrix between the element degrees of freedom
        /// and the internal ones, without storing it. Each range of i maps to one stored block:
        /// rows 0 to 2 to K12_I, row 3 to sliding, rows 4 and 5 to K12_p3 and sliding out of plane,
        /// 6 to 9 to K12_p2, 10 to 13 to K12_p3, 14 and 15 to K12_ass, and 16 and 17 to K12_tors.
        /// Any pair outside these blocks returns 0.
        /// </summary>
        public static double REadK12(ref Objects.Frame f, int i, int j)
        {
            var NNodes = f.NSections - 1;
            if (i < 3)
            {
                if (j < 2 * NNodes)
                {
                    return f.Status.K12_I.Read(i, j);
                }

                if (j >= 5 * NNodes)
                {
                    return f.Status.K12_I.Read(i, j - 3 * NNodes);
                }
            }
            else if (i == 3)
            {
                if (j < 2 * NNodes)
                {
                    return f.Status.K12_SlidFless12.Read(j, 0);
                }

                if (j >= 4 * NNodes && j < 5 * NNodes)
                {
                    return f.Status.K12_ass.Read(2, j - 4 * NNodes);
                }
            }
            else if (i < 6)
            {
                if (j >= 2 * NNodes && j < 4 * NNodes)
                {
                    return f.Status.K12_p3.Read(i, j - 2 * NNodes);
                }

                if (j >= 5 * NNodes)
                {
                    return f.Status.K12_SlidOpTor.Read(i - 4, j - 5 * NNodes);
                }
            }
            else if (i < 10)
            {
                if (j < 2 * NNodes)
                {
                    return f.Status.K12_p2.Read(i - 6, j);
                }
            }
            else if (i < 14)
            {
                if (j >= 2 * NNodes && j < 4 * NNodes)
                {
                    return f.Status.K12_p3.Read(i - 10, j - 2 * NNodes);
                }
            }
            else if (i < 16)
            {
                if (j >= 4 * NNodes && j < 5 * NNodes)
                {
                    return f.Status.K12_ass.Read(i - 14, j - 4 * NNodes);
                }
            }
            else if (i < 18)
            {
                if (j >= 5 * NNodes && j < 6 * NNodes)
                {
                    return f.Status.K12_tors.Read(i - 16, j - 5 * NNodes);
                }
            }

            return 0.0;
        }
        /// <summary>
        /// Writes K12, its transpose, two copies of K22Inv and their product to files through
        /// PrintToFile. Both copies are read right after AssembleK22, before any inversion, so the
        /// product is the assembled matrix times itself.
        /// </summary>
        private static void test_K12_k22(ref Objects.Frame f)
        {
            var NNodes = 6 * (f.NSections - 1);
            AssembleK22(ref f);
            var K12_spenta = new MatrixBase(false, 18, NNodes);
            for (var i = 0; i < 18; i++)
            {
                for (var j = 0; j < NNodes; j++)
                {
                    K12_spenta.Set(i, j, REadK12(ref f, i, j));
                }
            }

            K12_spenta.PrintToFile();
            var K21_spenta = new MatrixBase(false, NNodes, 18);
            for (var i = 0; i < 18; i++)
            {
                for (var j = 0; j < NNodes; j++)
                {
                    K21_spenta.Set(j, i, REadK12(ref f, i, j));
                }
            }

            K21_spenta.PrintToFile();
            var Ks22_1 = new MatrixBase(false, NNodes, NNodes);
            for (var i = 0; i < NNodes; i++)
            {
                for (var j = 0; j < NNodes; j++)
                {
                    Ks22_1.Set(i, j, f.Status.K22Inv.Read(i, j));
                }
            }

            Ks22_1.PrintToFile();

            var Ks22_2 = new MatrixBase(false, NNodes, NNodes);
            for (var i = 0; i < NNodes; i++)
            {
                for (var j = 0; j < NNodes; j++)
                {
                    Ks22_2.Set(i, j, f.Status.K22Inv.Read(i, j));
                }
            }

            Ks22_2.PrintToFile();

            var Ks22_1xKs22_2 = new MatrixBase(false, NNodes, NNodes);
            for (var i = 0; i < NNodes; i++)
            {
                for (var j = 0; j < NNodes; j++)
                {
                    Ks22_1xKs22_2.Set(i, j, 0.0);
                    for (var s = 0; s < NNodes; s++)
                    {
                        Ks22_1xKs22_2.Set(i, j,
                            Ks22_1xKs22_2.Read(i, j) + Ks22_1.Read(i, s) * Ks22_2.Read(s, j));
                    }
                }
            }

            Ks22_1xKs22_2.PrintToFile();
        }

        /// <summary>
        /// Condenses the internal degrees of freedom out of the 18 element rows: K(i,j) minus
        /// K12(i,·) · K22⁻¹ · K12(j,·)ᵀ, for the upper triangle only. K22 is assembled and inverted
        /// first, so K22Inv holds the inverse afterwards, as ComputedU_int expects. The cost grows
        /// with the square of 6N for each entry.
        /// </summary>
        public static void StaticCondensation(ref Objects.Frame f, int index)
        {
            var NNodes = 6 * (f.NSections - 1);
            AssembleK22(ref f);
            InverseNew(ref f);
            for (var i = 0; i < 18; i++)
            {
                for (var j = i; j < 18; j++)
                {
                    double Kijnew_new = 0;
                    for (var s = 0; s < NNodes; s++)
                    {
                        for (var t = 0; t < NNodes; t++)
                        {
                            Kijnew_new += REadK12(ref f, i, s) * f.Status.K22Inv.Read(s, t) *
                                          REadK12(ref f, j, t);
                        }
                    }

                    f.Status.K.Set(i, j, f.Status.K.Read(i, j) - Kijnew_new);
                }
            }
        }

        /// <summary>
        /// Recovers the internal increments as -K22⁻¹ · K21 · u, where the first 6 entries of u
        /// come from the interface increments dUI and the next 12 from the frame's dU. It then
        /// splits the result into the four internal arrays by block: 2N, 2N, N and N entries. dUI
        /// needs at least 6 entries.
        /// </summary>
        public static void ComputedU_int(ref Objects.Frame f, double[] dUI)
        {
            int i, j, k;
            var dU_new = 0.0;
            var NNodi = f.NSections - 1;
            for (i = 0; i < 2 * (f.NSections - 1); i++)
            {
                f.Status.dU_int_fless12[i] = 0.0;
                f.Status.dU_int_fless13[i] = 0.0;
            }

            for (i = 0; i < f.NSections - 1; i++)
            {
                f.Status.dU_int_ass[i] = 0.0;
                f.Status.dU_int_tors[i] = 0.0;
            }

            for (i = 0; i < 6 * NNodi; i++)
            {
                dU_new = 0.0;
                for (j = 0; j < 6 * NNodi; j++)
                {
                    for (k = 0; k < 18; k++)
                        if (k < 6)
                        {
                            dU_new -= f.Status.K22Inv.Read(i, j) * REadK12(ref f, k, j) * dUI[k];
                        }
                        else
                        {
                            dU_new -= f.Status.K22Inv.Read(i, j) * REadK12(ref f, k, j) *
                                      f.Status.dU[k - 6];
                        }
                }

                if (i < 2 * NNodi)
                {
                    f.Status.dU_int_fless12[i] = dU_new;
                }
                else if (i < 4 * NNodi)
                {
                    f.Status.dU_int_fless13[i - 2 * NNodi] = dU_new;
                }
                else if (i < 5 * NNodi)
                {
                    f.Status.dU_int_ass[i - 4 * NNodi] = dU_new;
                }
                else
                {
                    f.Status.dU_int_tors[i - 5 * NNodi] = dU_new;
                }
            }
        }

        /// <summary>
        /// Sets the internal increments to K22⁻¹ times a sparse force: only the nF columns listed
        /// in idx, weighted by Fint, take part.
        /// </summary>
        public static void ComputedU_intFromFint(ref Objects.Frame f, double[] Fint, int[] idx, int nF)
        {
            int i, j;
            var dU_new = 0.0;
            var NNodi = f.NSections - 1;

            for (i = 0; i < 6 * NNodi; i++)
            {
                dU_new = 0.0;
                for (j = 0; j < nF; j++)
                {
                    dU_new += f.Status.K22Inv.Read(i, idx[j]) * Fint[j];
                }

                if (i < 2 * NNodi)
                {
                    f.Status.dU_int_fless12[i] = dU_new;
                }
                else if (i < 4 * NNodi)
                {
                    f.Status.dU_int_fless13[i - 2 * NNodi] = dU_new;
                }
                else if (i < 5 * NNodi)
                {
                    f.Status.dU_int_ass[i - 4 * NNodi] = dU_new;
                }
                else
                {
                    f.Status.dU_int_tors[i - 5 * NNodi] = dU_new;
                }
            }
        }

        /// <summary>
        /// Adds the current internal increments to the accumulated internal displacements; call it
        /// once per step, after ComputedU_int.
        /// </summary>
        public static void UpdateU_int(ref Objects.Frame f)
        {
            for (var i = 0; i < 2 * (f.NSections - 1); i++)
            {
                f.Status.U_int_fless12[i] += f.Status.dU_int_fless12[i];
                f.Status.U_int_fless13[i] += f.Status.dU_int_fless13[i];
            }

            for (var i = 0; i < f.NSections - 1; i++)
            {
                f.Status.U_int_ass[i] += f.Status.dU_int_ass[i];
                f.Status.U_int_tors[i] += f.Status.dU_int_tors[i];
            }
        }

        /// <summary>
        /// Prepares the interface matrices and zeroes K and the flexure blocks; the axial and
        /// torsion blocks are zeroed by their own builders.
        /// </summary>
        private static void SetZeroMatricies(ref Objects.Frame f)
        {
            f.PrepareMatriciesInteractFrame();
            f.Status.K.SetZero();
            f.Status.K12_p2.SetZero();
            f.Status.K12_p3.SetZero();
            f.Status.K22_p2.SetZero();
            f.Status.K22_p3.SetZero();
        }


        /// <summary>
        /// The frame's own degrees of freedom follow the 6·NI interface rows in K: plane-1 flexure
        /// at +0 to +3, plane-2 flexure at +4 to +7, axial at +8 and +9, torsion at +10 and +11.
        /// With NI = 1 they fill rows 6 to 17, which matches the 12 + 6·NI size.
        /// </summary>
        private static int IdxAss(ref Objects.Frame f, int i)
        {
            return 6 * f.NI + 8 + i;
        }

        private static int IdxTors(ref Objects.Frame f, int i)
        {
            return 6 * f.NI + 8 + 2 + i;
        }

        private static int Idxp2(ref Objects.Frame f, int i)
        {
            return 6 * f.NI + 0 + i;
        }

        private static int Idxp3(ref Objects.Frame f, int i)
        {
            return 6 * f.NI + 4 + i;
        }

        private static void ReadKf12(ref Objects.Frame f, int i, int j)
        {
            f.Status.K.Read(Idxp2(ref f, i), Idxp2(ref f, j));
        }

        private static void ReadKf13(ref Objects.Frame f, int i, int j)
        {
            f.Status.K.Read(Idxp3(ref f, i), Idxp3(ref f, j));
        }

        /// <summary>
        /// Adds val to the plane-1 flexure entry of K for the frame's local flexure DOFs i and j.
        /// </summary>
        private static void UpdateKf12(ref Objects.Frame f, int i, int j, double val)
        {
            f.Status.K.Set(Idxp2(ref f, i), Idxp2(ref f, j),
                f.Status.K.Read(Idxp2(ref f, i), Idxp2(ref f, j)) + val);
        }

        private static void UpdateKf13(ref Objects.Frame f, int i, int j, double val)
        {
            f.Status.K.Set(Idxp3(ref f, i), Idxp3(ref f, j),
                f.Status.K.Read(Idxp3(ref f, i), Idxp3(ref f, j)) + val);
        }

        /// <summary>
        /// Adds val to K. When both indices are 4 or more, they are placed in the block of the
        /// given index; when only j is, the row is taken from the torsion rows after the last
        /// interface block. All callers in this class pass i and j &gt;= 4.
        /// </summary>
        private static void UpdateKOP(ref Objects.Frame f, int i, int j, int index, double val)
        {
            var aa = 0;
            var bb = 0;
            if (i >= 4 && j >= 4)
            {
                aa = index * 6 + 4 + (i - 4);
                bb = index * 6 + 4 + (j - 4);
            }
            else if (i < 4 && j >= 4)
            {
                aa = (f.NI - 1) * 6 + 4 + 4 + 2 + i;
                bb = index * 6 + 4 + (j - 4);
            }

            f.Status.K.Set(aa, bb, f.Status.K.Read(aa, bb) + val);
        }

        /// <summary>
        /// Adds val to K at column index·6 + 3, in the row chosen by i: the same position for i =
        /// 2, and the frame's first or second axial row for 0 or 1.
        /// </summary>
        private static void UpdateKSlid(ref Objects.Frame f, int i, int index, double val)
        {
            var ii = index * 6 + 3;
            var jj = 0;
            if (i == 2)
            {
                jj = index * 6 + 3;
            }
            else if (i == 0)
            {
                jj = f.NI * 6 + 8;
            }
            else if (i == 1)
            {
                jj = f.NI * 6 + 8 + 1;
            }

            f.Status.K.Set(jj, ii, f.Status.K.Read(jj, ii) + val);
        }

        private static void SolveLL(ref UtilityLibrary.CSML.Matrix InvM, MatrixBase M)
        {
        }

        /// <summary>
        /// Inverts K22Inv in place, one column at a time. It copies the matrix, calls LUSafe, and
        /// for each unit vector eᵢ forms W·eᵢ. It then solves with the lower trapeze of the copy
        /// (diagonal replaced by ones) by forward substitution and with its upper trapeze by
        /// backward substitution. The result is written as column i. n forward and backward solves
        /// are done for an n × n matrix.
        /// </summary>
        private static void InverseNew(ref Objects.Frame f)
        {
            var M = f.Status.K22Inv.Clone();


            var W1 = new UtilityLibrary.CSML.Matrix(f.Status.K22Inv.RowCount, 1);
            var n = M.RowCount;

            for (var i = 0; i < f.Status.K22Inv.RowCount; i++)
            {
                for (var j = 0; j < f.Status.K22Inv.RowCount; j++)
                {
                    M.Set(i, j, f.Status.K22Inv.Read(i, j));
                }
            }

            var W = M.LUSafe();
            for (var i = 0; i < f.Status.K22Inv.RowCount; i++)
            {
                for (var j = 0; j < f.Status.K22Inv.RowCount; j++)
                {
                    if (j == i)
                    {
                        W1.Set(j, 0, 1.0);
                    }
                    else
                    {
                        W1.Set(j, 0, 0.0);
                    }
                }

                UtilityLibrary.CSML.Matrix W2 = W * W1;

                //Risolvi Mx=W2

                var a = M.ExtractLowerTrapeze() - UtilityLibrary.CSML.Matrix.Diag(M.DiagVector()) + UtilityLibrary.CSML.Matrix.Identity(n);


                a.ForwardInsertion(W2);
                M.ExtractUpperTrapeze().BackwardInsertion(W2);
                for (var j = 0; j < f.Status.K22Inv.RowCount; j++)
                {
                    f.Status.K22Inv.Set(j, i, W2.Read(j, 0));
                }
            }
        }


        /// <summary>
        /// Sets each section's total displacement and rotation components from the shape functions
        /// N and Nrot applied to the frame's total U.
        /// </summary>
        private static void ComputeDisplacemntAndRotation(ref Objects.Frame f, ref FrameSection s)
        {
            for (var i = 0; i < 3; i++)
            {
                double du = 0, dr = 0;
                int j;
                for (j = 0; j < 12; j++)
                {
                    du += s.ReadN(i, j) * f.Status.U[j];
                    dr += s.ReadNrot(i, j) * f.Status.U[j];
                }

                s.Status.DisplacementsSx[i] = du;
                s.Status.RotationsSx[i] = dr;
            }
        }


        /// <summary>
        /// Adds to the section's displacements and rotations the average increments of its segment,
        /// multiplied by m. Displacement 1 and rotation 2 come from plane-1 flexure, displacement 2
        /// and rotation 1 from plane-2 flexure, and displacement 0 and rotation 0 from the axial
        /// and torsion chains.
        /// </summary>
        private static void ComputeDisplacemntAndRotation_FrameInteract(ref Objects.Frame f, ref FrameSection sec,
            int indexSec, double m)
        {
            var gdl = new int[4];
            var du = new double[2];

            Computegdlsegmant(ref gdl, indexSec, f.NSections);

            sec.Status.DisplacementsSx[1] += ComputeAverageSegmentDisp(ref f, indexSec, gdl, 4) * m;
            sec.Status.RotationsSx[2] += ComputeAverageSegmentDisp(ref f, indexSec, gdl, 0) * m;

            sec.Status.DisplacementsSx[2] += ComputeAverageSegmentDisp(ref f, indexSec, gdl, 5) * m;
            sec.Status.RotationsSx[1] += ComputeAverageSegmentDisp(ref f, indexSec, gdl, 1) * m;

            sec.Status.DisplacementsSx[0] += ComputeAverageSegmentDisp(ref f, indexSec, gdl, 2) * m;
            sec.Status.RotationsSx[0] += ComputeAverageSegmentDisp(ref f, indexSec, gdl, 3) * m;
        }


        /// <summary>
        /// Fills the upper triangle of the 4×4 beam bending stiffness with terms 12EI/L³, 6EI/L²,
        /// 4EI/L and 2EI/L; for example, EI = 1 and L = 2 give 1.5, 1.5, 2 and 1. Plane 1 flips the
        /// sign of the coupling terms between displacement and rotation. Entries below the diagonal
        /// are not written.
        /// </summary>
        public static void ComputeflessSegment(ref MatrixBase A, double EI, double L, int piano)
        {
            if (piano == 0)
            {
                //fless1
                A.Set(0, 0, 12.0 * EI / (L * L * L));
                A.Set(0, 1, 6.0 * EI / (L * L));
                A.Set(0, 2, -12.0 * EI / (L * L * L));
                A.Set(0, 3, 6.0 * EI / (L * L));
                A.Set(1, 1, 4.0 * EI / L);
                A.Set(1, 2, -6.0 * EI / (L * L));
                A.Set(1, 3, 2.0 * EI / L);
                A.Set(2, 2, 12.0 * EI / (L * L * L));
                A.Set(2, 3, -6.0 * EI / (L * L));
                A.Set(3, 3, 4.0 * EI / L);
            }
            else
            {
                //fless2
                A.Set(0, 0, 12.0 * EI / (L * L * L));
                A.Set(0, 1, -6.0 * EI / (L * L));
                A.Set(0, 2, -12.0 * EI / (L * L * L));
                A.Set(0, 3, -6.0 * EI / (L * L));
                A.Set(1, 1, 4.0 * EI / L);
                A.Set(1, 2, 6.0 * EI / (L * L));
                A.Set(1, 3, 2.0 * EI / L);
                A.Set(2, 2, 12.0 * EI / (L * L * L));
                A.Set(2, 3, 6.0 * EI / (L * L));
                A.Set(3, 3, 4.0 * EI / L);
            }
        }

        /// <summary>
        /// Adds a segment matrix to the frame's stiffness. Local DOF numbers below 4 are the
        /// frame's own flexure DOFs in K, and numbers from 4 up are internal DOFs, shifted by 4
        /// into K12 and K22. For example, gdl {0,1,4,5} puts (0,0), (0,1) and (1,1) in K, (0,4) in
        /// column 0 of K12, and (4,4), (4,5) and (5,5) at K22 positions (0,0), (0,1) and (1,1).
        /// Pairs with the column below the row are skipped, so only upper-triangle terms
        /// accumulate.
        /// </summary>
        public static void AssembleflessSegment(ref Objects.Frame f, ref MatrixBase A, int piano, int segment)
        {
            var gdl = new int[4];
            Computegdlsegmant(ref gdl, segment, f.NSections);
            int j;
            for (var i = 0; i < 4; i++)
            {
                for (j = 0; j < 4; j++)
                {
                    if (gdl[j] < 4 && gdl[j] >= gdl[i])
                    {
                        //Kff
                        if (piano == 0)
                        {
                            UpdateKf12(ref f, gdl[i], gdl[j], A.Read(i, j));
                        }
                        else
                        {
                            UpdateKf13(ref f, gdl[i], gdl[j], A.Read(i, j));
                        }
                    }
                    else if (gdl[i] < 4 && gdl[j] >= 4)
                    {
                        //Kfsx
                        if (piano == 0)
                        {
                            f.Status.K12_p2.Set(gdl[i], gdl[j] - 4,
                                f.Status.K12_p2.Read(gdl[i], gdl[j] - 4) + A.Read(i, j));
                        }
                        else
                        {
                            f.Status.K12_p3.Set(gdl[i], gdl[j] - 4,
                                f.Status.K12_p3.Read(gdl[i], gdl[j] - 4) + A.Read(i, j));
                        }
                    }
                    else if (gdl[i] >= 4 && gdl[j] >= gdl[i])
                    {
                        //Ksxsx
                        if (piano == 0)
                        {
                            f.Status.K22_p2.Set(gdl[i] - 4, gdl[j] - 4,
                                f.Status.K22_p2.Read(gdl[i] - 4, gdl[j] - 4) + A.Read(i, j));
                        }
                        else
                        {
                            f.Status.K22_p3.Set(gdl[i] - 4, gdl[j] - 4,
                                f.Status.K22_p3.Read(gdl[i] - 4, gdl[j] - 4) + A.Read(i, j));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives a segment's two DOF numbers in the axial or torsion chain, where 0 and 1 are the
        /// frame's end DOFs and 2 onwards are internal nodes. With NSections = 4 the segments get
        /// {0,2}, {2,3}, {3,4} and {4,1}.
        /// </summary>
        private static void ComputeAssialTorsionalgdlsegmant(ref Objects.Frame f, ref int[] gdl, int idx,
            int nsegmenti)
        {
            if (idx == 0)
            {
                gdl[0] = 0;
                gdl[1] = 2;
            }
            else if (idx == f.NSections - 1)
            {
                gdl[1] = 1;
                gdl[0] = 2 + f.NSections - 1 - 1;
            }
            else
            {
                gdl[0] = 2 + idx - 1;
                gdl[1] = 2 + idx;
            }
        }

        /// <summary>
        /// Gives a segment's four flexure DOF numbers: the first segment starts at the frame's DOFs
        /// 0 and 1, the last ends at 2 and 3, and the others use internal pairs from 4 up. With
        /// nsegmenti = 4 the results are {0,1,4,5}, {4,5,6,7}, {6,7,8,9} and {8,9,2,3}.
        /// </summary>
        private static void Computegdlsegmant(ref int[] gdl, int idx, int nsegmenti)
        {
            if (idx == 0)
            {
                gdl[0] = 0;
                gdl[1] = 1;
                gdl[2] = 4;
                gdl[3] = 5;
            }
            else if (idx == nsegmenti - 1)
            {
                gdl[0] = 4 + (nsegmenti - 1 - 1) * 2;
                gdl[1] = 4 + (nsegmenti - 1 - 1) * 2 + 1;
                gdl[2] = 2;
                gdl[3] = 3;
            }
            else
            {
                gdl[0] = 4 + 2 * (idx - 1);
                gdl[1] = 4 + 2 * (idx - 1) + 1;
                gdl[2] = 4 + 2 * (idx - 1) + 2;
                gdl[3] = 4 + 2 * (idx - 1) + 3;
            }
        }

        /// <summary>
        /// Returns the increments at the two ends of a segment for one kind of motion. Each end is
        /// read from the frame's dU when the DOF number is below 4 and from the internal increment
        /// array otherwise. Options 4 and 5 are plane-1 and plane-2 transverse displacements, 0 and
        /// 1 their rotations, 2 axial and 3 torsion; any other option returns zeros.
        /// </summary>
        private static double[] ComputeSegmentDisp(ref Objects.Frame f, int index_seg, int[] gdl, int OPT)
        {
            var du = new double[2];
            du[0] = 0.0;
            du[1] = 0.0;
            if (OPT == 4)
            {
                //Trasversale Direzione 0
                if (gdl[0] < 4)
                {
                    du[0] = f.Status.dU[0];
                    du[1] = f.Status.dU_int_fless12[gdl[2] - 4];
                }
                else if (gdl[2] < 4)
                {
                    du[0] = f.Status.dU_int_fless12[gdl[2] - 4];
                    du[1] = f.Status.dU[2];
                }
                else
                {
                    du[0] = f.Status.dU_int_fless12[gdl[0] - 4];
                    du[1] = f.Status.dU_int_fless12[gdl[2] - 4];
                }
            }

            if (OPT == 0)
            {
                //Rotazione  0
                if (gdl[1] < 4)
                {
                    du[0] = f.Status.dU[1];
                    du[1] = f.Status.dU_int_fless12[gdl[3] - 4];
                }
                else if (gdl[3] < 4)
                {
                    du[0] = f.Status.dU_int_fless12[gdl[1] - 4];
                    du[1] = f.Status.dU[3];
                }
                else
                {
                    du[0] = f.Status.dU_int_fless12[gdl[1] - 4];
                    du[1] = f.Status.dU_int_fless12[gdl[3] - 4];
                }
            }
            else if (OPT == 5)
            {
                //Trasversale Direzione 0
                if (gdl[0] < 4)
                {
                    du[0] = f.Status.dU[4];
                    du[1] = f.Status.dU_int_fless13[gdl[2] - 4];
                }
                else if (gdl[2] < 4)
                {
                    du[0] = f.Status.dU_int_fless13[gdl[2] - 4];
                    du[1] = f.Status.dU[6];
                }
                else
                {
                    du[0] = f.Status.dU_int_fless13[gdl[0] - 4];
                    du[1] = f.Status.dU_int_fless13[gdl[2] - 4];
                }
            }
            else if (OPT == 1)
            {
                //Rotazione 0
                if (gdl[1] < 4)
                {
                    du[0] = f.Status.dU[5];
                    du[1] = f.Status.dU_int_fless13[gdl[3] - 4];
                }
                else if (gdl[3] < 4)
                {
                    du[0] = f.Status.dU_int_fless13[gdl[1] - 4];
                    du[1] = f.Status.dU[7];
                }
                else
                {
                    du[0] = f.Status.dU_int_fless13[gdl[1] - 4];
                    du[1] = f.Status.dU_int_fless13[gdl[3] - 4];
                }
            }
            else if (OPT == 2) //Assiale
            {
                if (index_seg == 0)
                {
                    du[0] = f.Status.dU[8];
                    du[1] = f.Status.dU_int_ass[index_seg];
                }
                else if (index_seg == f.NSections - 1)
                {
                    du[0] = f.Status.dU_int_ass[index_seg - 1];
                    du[1] = f.Status.dU[9];
                }
                else
                {
                    du[0] = f.Status.dU_int_ass[index_seg - 1];
                    du[1] = f.Status.dU_int_ass[index_seg];
                }
            }
            else if (OPT == 3)
            {
                //Torsione
                if (index_seg == 0)
                {
                    du[0] = f.Status.dU[10];
                    du[1] = f.Status.dU_int_tors[index_seg];
                }
                else if (index_seg == f.NSections - 1)
                {
                    du[0] = f.Status.dU_int_tors[index_seg - 1];
                    du[1] = f.Status.dU[11];
                }
                else
                {
                    du[0] = f.Status.dU_int_tors[index_seg - 1];
                    du[1] = f.Status.dU_int_tors[index_seg];
                }
            }

            return du;
        }

        /// <summary>
        /// Returns one increment for the segment: the frame DOF value when the segment touches a
        /// frame end, and otherwise the mean of its two internal values, so internal increments
        /// 0.002 and 0.004 give 0.003.
        /// </summary>
        private static double ComputeAverageSegmentDisp(ref Objects.Frame f, int index_seg, int[] gdl, int OPT)
        {
            double du = 0;
            if (OPT == 4)
            {
                //Trasversale Direzione 0
                if (gdl[0] < 4 || gdl[2] < 4)
                {
                    if (index_seg == 0)
                    {
                        du = f.Status.dU[0];
                    }
                    else
                    {
                        du = f.Status.dU[2];
                    }
                }
                else
                {
                    du = f.Status.dU_int_fless12[gdl[0] - 4];
                    du += f.Status.dU_int_fless12[gdl[2] - 4];
                    du *= 0.5;
                }
            }
            else if (OPT == 0)
            {
                //Rotazione  0
                if (gdl[1] < 4 || gdl[3] < 4)
                {
                    if (index_seg == 0)
                    {
                        du = f.Status.dU[1];
                    }
                    else
                    {
                        du = f.Status.dU[3];
                    }
                }
                else
                {
                    du = f.Status.dU_int_fless12[gdl[1] - 4];
                    du += f.Status.dU_int_fless12[gdl[3] - 4];
                    du *= 0.5;
                }
            }
            else if (OPT == 5)
            {
                //Trasversale Direzione 0
                if (gdl[0] < 4 || gdl[2] < 4)
                {
                    if (index_seg == 0)
                    {
                        du = f.Status.dU[4];
                    }
                    else
                    {
                        du = f.Status.dU[6];
                    }
                }
                else
                {
                    du = f.Status.dU_int_fless13[gdl[0] - 4];
                    du += f.Status.dU_int_fless13[gdl[2] - 4];
                    du *= 0.5;
                }
            }
            else if (OPT == 1)
            {
                //Rotazione 0
                if (gdl[1] < 4)
                {
                    du = f.Status.dU[5];
                }
                else if (gdl[3] < 4)
                {
                    du = f.Status.dU[7];
                }
                else
                {
                    du = f.Status.dU_int_fless13[gdl[1] - 4];
                    du += f.Status.dU_int_fless13[gdl[3] - 4];
                    du *= 0.5;
                }
            }
            else if (OPT == 2) //Assiale
            {
                if (index_seg == 0)
                {
                    du = f.Status.dU[8];
                }
                else if (index_seg == f.NSections - 1)
                {
                    du = f.Status.dU[9];
                }
                else
                {
                    du = f.Status.dU_int_ass[index_seg - 1];
                    du += f.Status.dU_int_ass[index_seg];
                    du *= 0.5;
                }
            }
            else if (OPT == 3)
            {
                //Torsione
                if (index_seg == 0)
                {
                    du = f.Status.dU[10];
                }
                else if (index_seg == f.NSections - 1)
                {
                    du = f.Status.dU[11];
                }
                else
                {
                    du = f.Status.dU_int_tors[index_seg - 1];
                    du += f.Status.dU_int_tors[index_seg];
                    du *= 0.5;
                }
            }

            return du;
        }


        /// <summary>
        /// Fills du with total values, not increments, for a segment: four entries for the flexure
        /// options 0 and 1, and two for axial (2) or torsion (3). Each is taken from the frame's U
        /// for DOF numbers below 4 and from the accumulated internal arrays otherwise.
        /// </summary>
        private static void ComputeSegmentDisp(ref Objects.Frame f, int index_seg, int[] gdl, int OPT,
            ref double[] du)
        {
            if (OPT == 0)
            {
                if (gdl[0] < 4)
                {
                    du[0] = f.Status.U[0];
                }
                else
                {
                    du[0] = f.Status.U_int_fless12[gdl[0] - 4];
                }

                if (gdl[2] < 4)
                {
                    du[2] = f.Status.U[2];
                }
                else
                {
                    du[2] = f.Status.U_int_fless12[gdl[2] - 4];
                }

                if (gdl[1] < 4)
                {
                    du[1] = f.Status.U[1];
                }
                else
                {
                    du[1] = f.Status.U_int_fless12[gdl[1] - 4];
                }

                if (gdl[3] < 4)
                {
                    du[3] = f.Status.U[3];
                }
                else
                {
                    du[3] = f.Status.U_int_fless12[gdl[3] - 4];
                }
            }
            else if (OPT == 1)
            {
                if (gdl[0] < 4)
                {
                    du[0] = f.Status.U[4];
                }
                else
                {
                    du[0] = f.Status.U_int_fless13[gdl[0] - 4];
                }

                if (gdl[2] < 4)
                {
                    du[2] = f.Status.U[6];
                }
                else
                {
                    du[2] = f.Status.U_int_fless13[gdl[2] - 4];
                }

                if (gdl[1] < 4)
                {
                    du[1] = f.Status.U[5];
                }
                else
                {
                    du[1] = f.Status.U_int_fless13[gdl[1] - 4];
                }

                if (gdl[3] < 4)
                {
                    du[3] = f.Status.U[7];
                }
                else
                {
                    du[3] = f.Status.U_int_fless13[gdl[3] - 4];
                }
            }
            else if (OPT == 2)
            {
                //Assiale
                if (index_seg == 0)
                {
                    du[0] = f.Status.U[8];
                    du[1] = f.Status.U_int_ass[0];
                }
                else if (index_seg == f.NSections - 1)
                {
                    du[1] = f.Status.U[9];
                    du[0] = f.Status.U_int_ass[f.NSections - 1 - 1];
                }
                else
                {
                    du[0] = f.Status.U_int_ass[index_seg - 1];
                    du[1] = f.Status.U_int_ass[index_seg];
                }
            }
            else if (OPT == 3)
            {
                //Torsionale
                if (index_seg == 0)
                {
                    du[0] = f.Status.U[10];
                    du[1] = f.Status.U_int_tors[0];
                }
                else if (index_seg == f.NSections - 1)
                {
                    du[1] = f.Status.U[11];
                    du[0] = f.Status.U_int_tors[f.NSections - 1 - 1];
                }
                else
                {
                    du[0] = f.Status.U_int_tors[index_seg - 1];
                    du[1] = f.Status.U_int_tors[index_seg];
                }
            }
        }

        /// <summary>
        /// The two end segments are half as long as the inner ones, so the lengths add up to L; for
        /// example, L = 6 and NSections = 4 give 1, 2, 2 and 1.
        /// </summary>
        private static double GetLSegment(ref Objects.Frame f, int i)
        {
            if (i == 0 || i == f.NSections - 1)
            {
                return 0.5 * f.L / (f.NSections - 1);
            }

            return f.L / (f.NSections - 1);
        }

        private static double GetEICurrentPlan(FrameSection fs, int j)
        {
            if (j == 0)
            {
                return fs.GetEIz();
            }

            return fs.GetEIy();
        }

        /// <summary>
        /// Without interfaces, stiffness comes from section integration scaled by alfa; with
        /// interfaces, the interaction path ignores alfa. The returned value is always 0.
        /// </summary>
        public static int ComputeK(Collections Collections, ref Objects.Frame f, double alfa)
        {
            if (f.NI == 0)
            {
                ComputeKFrameFree(Collections, ref f, alfa);
            }
            else
            {
                ComputeKFrameInteraction(Collections, ref f);
            }

            return 0;
        }

        /// <summary>
        /// Integrates the element stiffness as the sum over sections of length · Bᵀ · K_section ·
        /// B, filling only entries with c &gt;= r. Each section's stiffness is computed with alfa
        /// and its shape functions are refreshed before B is read. K is zeroed and the beta values
        /// refreshed first.
        /// </summary>
        public static int ComputeKFrameFree(Collections Collections, ref Objects.Frame f, double alfa)
        {
            f.Status.K.SetZero();
            f.UpdateBetaStar();
            var fskeys = f.SectionKeys;
            for (var i = 0; i < f.NSections; i++)
            {
                var fs = Collections.FrameSections.Get(fskeys[i]) as FrameSection;
                fs.ComputeK(alfa);
                f.ComputeShapeFunctions(fs);
                for (var r = 0; r < 12; r++)
                {
                    for (var c = r; c < 12; c++)
                    {
                        for (var k = 0; k < 4; k++)
                        {
                            for (var j = 0; j < 4; j++)
                            {
                                var term = fs.Length * fs.ReadB(k, r) * fs.K.Read(k, j) * fs.ReadB(j, c);

                                f.Status.K.Set(r, c, f.Status.K.Read(r, c) + term);
                            }
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Sets f.L from the entries stored under keys 0 and 1 of Nodi; it always returns true and
        /// ShowAlert is not used.
        /// </summary>
        public static bool SetGeometry(ref SortedList<int, Node> Nodi, ref Objects.Frame f, bool ShowAlert = true)
        {
            f.L = (Nodi[0].Point - Nodi[1].Point).Length();
            return true;
        }

        /// <summary>
        /// Finds the visible frame whose pick distance along the ray is smallest, optionally only
        /// among frames without a parent. MaxDegreeOfParallelism = 1 makes the iterations run one
        /// at a time, so the shared found, MinDistance and myKey values are updated in turn.
        /// </summary>
        internal static bool CatchNearRayIntersected(Collections Collections, Camera _camera, ViewTypeEnum ViewType, Ray ray, bool NotGenerated, out Objects.Frame t,
            out float? Distance)
        {
            float? DistanceCurrent;
            float? MinDistance;
            var found = false;
            t = null;
            Distance = null;
            if (!ModelDrawer.FrameSettings.IsVisible)
            {
                return found;
            }

            // Normalize acts on the ray's copy held by this method, since Ray is passed by value.
            ray.Direction.Normalize();
            MinDistance = null;
            DistanceCurrent = null;
            var myKey = 0;

            var checkIfNotGenerated = true;
            Parallel.ForEach(Collections.Frames.Collection.Values, new ParallelOptions() { MaxDegreeOfParallelism = 1 }, (_obj, loopState) =>
            {
                var item = _obj;
                if (NotGenerated)
                {
                    // checkIfNotGenerated stays true for every frame when NotGenerated is false.
                    checkIfNotGenerated = item.ParentTypeElement == ElementTypeEnum.None;
                }

                if (IsVisible(Collections, _camera, ViewType, item) && checkIfNotGenerated)
                {
                    if (IsRayIntersect(Collections, item, ray, ModelDrawer.FrameSettings.IsExtruded,
                        ModelDrawer.FrameSettings.IsShrink,out DistanceCurrent))
                    {
                        found = true;
                        if (MinDistance == null || DistanceCurrent < MinDistance)
                        {
                            MinDistance = DistanceCurrent;
                            myKey = item.Key;
                        }
                    }
                }
            });

            // The result is fetched again by key, so t refers to the stored frame.
            if (found && Collections.Frames.Collection.ContainsKey(myKey))
            {
                t = Collections.Frames.Get(myKey).GetAs<Objects.Frame>();
                Distance = MinDistance;
            }

            return found;
        }

        /// <summary>
        /// Builds the same displaced quad as DrawPatch, but tests it against the ray and passes the
        /// hit to ModelOperations.CheckDistance, which updates Distance.
        /// </summary>
        private static void IsRayIntersectPatch(Objects.Frame f, ref Vector3[] P, int IndPol1, int IndPol2,
            ref Vector3FCollection Polygon1, ref Vector3FCollection Polygon2, ref float X1, ref float X2,
            ref Vector3 Uo1, ref Vector3 Uo2, ref Vector3 Ro1, ref Vector3 Ro2, ref Ray ray, ref float? Distance,
            ref float? DistanceCurrent
        )
        {
            P[0] = Polygon1.Collection[IndPol1].Point;
            P[1] = Polygon1.Collection[IndPol2].Point;
            P[2] = Polygon2.Collection[IndPol2].Point;
            P[3] = Polygon2.Collection[IndPol1].Point;
            GetDisplacements(ref P[0], ref Uo1, ref Ro1, f.ReferenceSystem);
            GetDisplacements(ref P[1], ref Uo1, ref Ro1, f.ReferenceSystem);
            GetDisplacements(ref P[2], ref Uo2, ref Ro2, f.ReferenceSystem);
            GetDisplacements(ref P[3], ref Uo2, ref Ro2, f.ReferenceSystem);
            P[0].X += X1;
            P[1].X += X1;
            P[2].X += X2;
            P[3].X += X2;

            for (var i = 0; i < P.Length; i++)
            {
                P[i] = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P[i]);
            }

            PickingEngine.RayIntersectsPatch(ref ray, ref P[0], ref P[1], ref P[2], ref P[3],
                ref DistanceCurrent);
            ModelOperations.CheckDistance(ref Distance, DistanceCurrent);
        }

        /// <summary>
        /// Tests the ray against the deformed tube. A bounding sphere centered between the
        /// displaced ends, with radius half the stored length, rejects most misses cheaply. Patches
        /// are then tested ring by ring and the method returns true at the first hit, so the
        /// distance reported is the first one found, not necessarily the nearest on this frame.
        /// </summary>
        internal static bool IsRayIntersectDisplacements(Collections collections, Objects.Frame f, Ray ray,
            bool IsExtruded, bool IsShrink, out float? Distance)
        {
            var found = false;
            Distance = null;
            float? DistanceCurrent;
            DistanceCurrent = null;

            var P = new Vector3[2];

            //Start picking
            for (var i = 0; i < 2; i++)
            {
                P[i] = collections.Nodes.Get(f.NodeKeys[i]).GetAs<Node>().Point;
            }

            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
            {
                P = DisplacementsCurrent(collections, f, ModelDrawer.ScaleFactorResponse, P);
            }

            var center = .5f * (P[0] + P[1]);
            var bs = new BoundingSphere(center, f.L / 2);
            
            if (bs.Intersects(ray).HasValue)
            {
                // The null check comes after the sphere test, so frames without sections return
                // false only when the sphere is hit.
                if (f.SectionKeys == null)
                    return found;
                var qp = new Vector3[4];
                var values = new float[4];
                var colors = new Color[4];
                float X1, X2;
                var length = f.L;
                var fst = collections.Templates[f.SectionTemplateKey] as FrameSectionTemplateBase;
                Vector3FCollection Polygon1;
                if (ModelDrawer.FrameSettings.IsExtruded)
                {
                    Polygon1 = fst.Polygon(FrameSectionAlignmentEnum.MidleCenter);
                }
                else
                {
                    var b = ModelDrawer.ThicknessBold();
                    Polygon1 = new Vector3FCollection();
                    Polygon1.Collection.Add(new Vector3F("1", 0, -b, -b));
                    Polygon1.Collection.Add(new Vector3F("1", 0, b, -b));
                    Polygon1.Collection.Add(new Vector3F("1", 0, b, b));
                    Polygon1.Collection.Add(new Vector3F("1", 0, -b, b));
                }
                var Polygon2 = Polygon1;
                X1 = 0;
                X2 = length;
                var totnodes = Polygon1.Count;
                var refsys = f.ReferenceSystemE1;
                var P1 = Vector3.Zero;
                var P2 = Vector3.Zero;
                var P3 = Vector3.Zero;
                var P4 = Vector3.Zero;

                for (var i = 0; i < f.NSections - 1; i++)
                {
                    var fs0 = collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                    var fs1 = collections.FrameSections.Get(f.SectionKeys[i + 1]) as FrameSection;
                    if (fs0 == null || fs1 == null)
                    {
                        return found;
                    }

                    X1 = Convert.ToSingle(fs0.Abscissa);
                    X2 = Convert.ToSingle(fs1.Abscissa);
                    //set colors
                    var Uo0 = fs0.Status.GetDisplacementsSx();
                    var rot0 = fs0.Status.GetRotationsSx();
                    var Uo1 = fs1.Status.GetDisplacementsSx();
                    var rot1 = fs1.Status.GetRotationsSx();
                    Uo0 *= ModelDrawer.ScaleFactorResponse;
                    rot0 *= ModelDrawer.ScaleFactorResponse;
                    Uo1 *= ModelDrawer.ScaleFactorResponse;
                    rot1 *= ModelDrawer.ScaleFactorResponse;

                    // The neighbor index wraps to 0 for the last vertex, so this loop also covers
                    // the closing patch.
                    for (var j = 0; j < totnodes; j++)
                    {
                        IsRayIntersectPatch(f, ref qp, j, j + 1 < totnodes ? j + 1 : 0, ref Polygon1,
                            ref Polygon2, ref X1, ref X2, ref Uo0, ref Uo1, ref rot0, ref rot1, ref ray, ref Distance,
                            ref DistanceCurrent);
                        if (Distance.HasValue)
                        {
                            return true;
                        }
                    }

                    if (Distance.HasValue)
                    {
                        return true;
                    }
                }

                // The end caps are tested only for four-vertex outlines, in the same way as
                // DrawDisplacements draws them.
                var fs = collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
                X1 = 0;
                var Uo = fs.Status.GetDisplacementsSx();
                var rot = fs.Status.GetRotationsSx();
                Uo *= ModelDrawer.ScaleFactorResponse;
                rot *= ModelDrawer.ScaleFactorResponse;
                if (totnodes == 4)
                {
                    for (var i = 0; i < 4; i++)
                    {
                        qp[i] = Polygon1.Collection[i].Point;
                        GetDisplacements(ref qp[i], ref Uo, ref rot, f.ReferenceSystem);
                        qp[i].X += X1;
                        qp[i] = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(qp[i]);
                    }

                    PickingEngine.RayIntersectsPatch(ref ray, ref qp[0], ref qp[1], ref qp[2], ref qp[3],
                        ref DistanceCurrent);
                    ModelOperations.CheckDistance(ref Distance, DistanceCurrent);
                    if (Distance.HasValue)
                    {
                        return true;
                    }
                }

                fs = collections.FrameSections.Get(f.SectionKeys.Last()) as FrameSection;
                X1 = length;
                if (fs == null)
                {
                    return found;
                }

                var Ldidx = f.SectionKeys.Count - 1;
                Uo = fs.Status.GetDisplacementsSx();
                rot = fs.Status.GetRotationsSx();
                Uo *= ModelDrawer.ScaleFactorResponse;
                rot *= ModelDrawer.ScaleFactorResponse;

                if (Polygon1.Collection.Count == 4)
                {
                    for (var i = 0; i < 4; i++)
                    {
                        qp[i] = Polygon1.Collection[i].Point;
                        GetDisplacements(ref qp[i], ref Uo, ref rot, f.ReferenceSystem);
                        qp[i].X += X1;
                        qp[i] = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(qp[i]);
                    }
                   
                    PickingEngine.RayIntersectsPatch(ref ray, ref qp[0], ref qp[1], ref qp[2], ref qp[3],
                        ref DistanceCurrent);
                    ModelOperations.CheckDistance(ref Distance, DistanceCurrent);
                    if (Distance.HasValue)
                    {
                        return true;
                    }
                }


            }

            if (Distance.HasValue)
            {
                found = true;
            }

            return found;
        }


        /// <summary>
        /// Tests the ray against the undeformed frame: as a thick polyline, with tolerance twice
        /// the fine thickness, when not extruded, or else against every side face and, for
        /// four-vertex outlines, both end caps. All hits go through CheckDistance, and found
        /// reports whether any was recorded.
        /// </summary>
        internal static bool IsRayIntersectUndeformed(Collections collections, Objects.Frame f, Ray ray,
            bool IsExtruded,
            bool IsShrink,
            out float? Distance)
        {
            var found = false;
            Distance = null;
            float? DistanceCurrent;
            DistanceCurrent = null;
            var P = new Vector3[2];

            //Start picking
            for (var i = 0; i < 2; i++)
            {
                P[i] = collections.Nodes.Get(f.NodeKeys[i]).GetAs<Node>().Point;
            }

            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
            {
                P = DisplacementsCurrent(collections, f, ModelDrawer.ScaleFactorResponse, P);
            }

            var center = .5f * (P[0] + P[1]);
            var bs = new BoundingSphere(center, f.L / 2);

            if (bs.Intersects(ray).HasValue)
            {
                if (!IsExtruded)
                {
                    Polyline.RayIntersect(ref ray, ref P, 2 * ModelDrawer.ThicknessFine(), false, ref Distance);
                }
                else
                {
                    var length = f.L;
                    var t = collections.Templates[f.SectionTemplateKey] as FrameSectionTemplateBase;
                    var Polygon1 = t.Polygon(FrameSectionAlignmentEnum.MidleCenter);
                    var Polygon2 = Polygon1;
                    var X1 = 0f;
                    var X2 = length;
                    Vector3 P1, P2, P3, P4;
                    var totnodes = Polygon1.Count;
                    for (var i = 1; i < totnodes; i++)
                    {
                        P1 = Polygon1.Collection[i - 1].Point;
                        P2 = Polygon1.Collection[i].Point;
                        P3 = Polygon2.Collection[i].Point;
                        P4 = Polygon2.Collection[i - 1].Point;
                        P1.X = X1;
                        P2.X = X1;
                        P3.X = X2;
                        P4.X = X2;
                        P1 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P1);
                        P2 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P2);
                        P3 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P3);
                        P4 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P4);
                        
                        PickingEngine.RayIntersectsPatch(ref ray, ref P1, ref P2, ref P3, ref P4, ref DistanceCurrent);
                        ModelOperations.CheckDistance(ref Distance, DistanceCurrent);
                    }

                    P1 = Polygon1.Collection.Last().Point;
                    P2 = Polygon1.Collection.First().Point;
                    P3 = Polygon2.Collection.First().Point;
                    P4 = Polygon2.Collection.Last().Point;
                    P1.X = X1;
                    P2.X = X1;
                    P3.X = X2;
                    P4.X = X2;

                    P1 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P1);
                    P2 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P2);
                    P3 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P3);
                    P4 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P4);
                    PickingEngine.RayIntersectsPatch(ref ray, ref P1, ref P2, ref P3, ref P4, ref DistanceCurrent);
                    ModelOperations.CheckDistance(ref Distance, DistanceCurrent);


                    Polygon1 = t.Polygon(FrameSectionAlignmentEnum.MidleCenter);
                    X1 = 0;
                    if (totnodes == 4)
                    {
                        var i = 0;
                        P1 = Polygon1.Collection[i].Point;
                        P2 = Polygon1.Collection[i + 1].Point;
                        P3 = Polygon1.Collection[i + 2].Point;
                        P4 = Polygon1.Collection[i + 3].Point;
                        P1.X = X1;
                        P2.X = X1;
                        P3.X = X1;
                        P4.X = X1;
                        P1 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P1);
                        P2 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P2);
                        P3 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P3);
                        P4 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P4);
                        PickingEngine.RayIntersectsPatch(ref ray, ref P1, ref P2, ref P3, ref P4, ref DistanceCurrent);
                        ModelOperations.CheckDistance(ref Distance, DistanceCurrent);
                    }

                    X1 = length;
                    if (totnodes == 4)
                    {
                        var i = 0;
                        P1 = Polygon1.Collection[i].Point;
                        P2 = Polygon1.Collection[i + 1].Point;
                        P3 = Polygon1.Collection[i + 2].Point;
                        P4 = Polygon1.Collection[i + 3].Point;
                        P1.X = X1;
                        P2.X = X1;
                        P3.X = X1;
                        P4.X = X1;
                        P1 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P1);
                        P2 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P2);
                        P3 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P3);
                        P4 = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P4);
                        PickingEngine.RayIntersectsPatch(ref ray, ref P1, ref P2, ref P3, ref P4, ref DistanceCurrent);
                        ModelOperations.CheckDistance(ref Distance, DistanceCurrent);
                    }

                    // Polygon1 now holds the second outline fetched for the caps, and Polygon2
                    // still refers to the first, so both collections are cleared.
                    Polygon1.Clear();
                    Polygon2.Clear();
                    Polygon1 = null;
                    Polygon2 = null;
                }
            }

            if (Distance.HasValue)
            {
                found = true;
            }

            return found;
        }

        /// <summary>
        /// Picks the deformed or undeformed test depending on whether a response is being
        /// displayed.
        /// </summary>
        internal static bool IsRayIntersect(Collections collections, Objects.Frame f, Ray ray, bool IsExtruded,
            bool IsShrink,
            out float? Distance)
        {
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
            {
                return IsRayIntersectDisplacements(collections, f, ray, IsExtruded, IsShrink, out Distance);
            }

            return IsRayIntersectUndeformed(collections, f, ray, IsExtruded, IsShrink,
                out Distance);
        }

        /// <summary>
        /// True when any frame uses template t; the check runs as a parallel query over all frames.
        /// </summary>
        public static bool CatchIfTemplateIsUsed(TemplateBase t, Collections collections)
        {
            return collections.Frames.Collection.Values.AsParallel().Where(f => CatchIfTemplateIsUsed(collections, t, f))
                       .Count() > 0;
        }

        /// <summary>
        /// Section templates match when their key equals the frame's section key. Load templates
        /// are checked in the load elements and not against this frame, so every frame gives the
        /// same answer for them. Other purposes return false.
        /// </summary>
        private static bool CatchIfTemplateIsUsed(Collections coll, TemplateBase t, Objects.Frame f)
        {
            switch (t.PurposeType)
            {
                case PurposeTypeEnum.RectangularSection:
                case PurposeTypeEnum.Sezioni_Asta_DoppioT:
                    {
                        {
                            if (f.SectionTemplateKey == t.Key)
                            {
                                return true;
                            }
                        }
                        break;
                    }

                case PurposeTypeEnum.LineLoad:
                case PurposeTypeEnum.AreaLoad:
                case PurposeTypeEnum.PointLoad:
                    {
                        return coll.LoadElements.CatchIfTemplateIsUsed(t);
                    }
            }

            return false;
        }

        public static void Commit(Objects.Frame f)
        {
            f.Commit();
        }


        /// <summary>
        /// Commits the history of a section's springs or fibers. When the frame's beta arrays cover
        /// IndFs, it copies that index's four beta values into the section status, and it resets
        /// the first three cumulated step deformations. The length check reads only TbetaY, so the
        /// other three arrays must be at least as long.
        /// </summary>
        public static void Commit(Objects.Frame f, FrameSection fs, int IndFs)
        {
            if (fs is PlasticFrameSection)
            {
                var fs_p = fs as PlasticFrameSection;
                for (var i = 0; i < fs_p.Springs.Length; i++)
                {
                    fs_p.Springs[i].Commit();
                }
            }
            else if (fs is FiberFrameSection)
            {
                var fs_p = fs as FiberFrameSection;
                for (var i = 0; i < fs_p.FiberX.Count; i++)
                {
                    fs_p.FiberX[i].Commit();
                }
            }

            if (f.TbetaY != null)
            {
                if (f.TbetaY.Length > IndFs)
                {
                    fs.Status.BetaX = f.TbetaX[IndFs];
                    fs.Status.BetaY = f.TbetaY[IndFs];
                    fs.Status.BetaZ = f.TbetaZ[IndFs];
                    fs.Status.BetaT = f.TbetaT[IndFs];
                }
            }

            for (var i = 0; i < 3; i++)
            {
                fs.Status.CumulatedStepDeformations[i] = 0.0;
            }
        }

        /// <summary>
        /// Mass is volume times the value returned by the material's GetGamma, so it depends on f.L
        /// being set.
        /// </summary>
        public static double GetMass(Objects.Frame f, Collections Collection)
        {
            var Volume = GetVolume(Collection, f);
            var masstepk = (Collection.Templates[f.SectionTemplateKey] as FrameSectionTemplateBase).GetMaterialKey();
            var gamma = (Collection.Templates[masstepk] as MaterialBase).GetGamma();
            return Volume * gamma;
        }

        /// <summary>
        /// Refreshes shape functions for every frame whose TbetaZ array has exactly one entry per
        /// section; no beta values are changed here.
        /// </summary>
        public static void SetBetaZero(Collections Collections, double mult)
        {
            foreach (var f in Collections.Frames.Collection.Values)
            {
                if (f.TbetaZ != null && f.TbetaZ.Length == f.NSections)
                {
                    for (var i = 0; i < f.NSections; i++)
                    {
                        var fs = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                        f.ComputeShapeFunctions(fs);
                    }
                }
            }
        }

        /// <summary>
        /// Advances the frame after a global solve: increments are read from LS and added to U,
        /// interface internal increments are recovered, and section analysis is repeated until the
        /// norm of axial-force jumps between sections (ComputeEquivalentAxialLoad2) falls below the
        /// tolerance or the iteration limit is exceeded. Beta parameters are then updated and the
        /// end-force increments are added to F.
        /// </summary>
        public static void updateDomain(Objects.Frame f, LinearSystem LS, Collections Collections,
            double IncrMult, Analysis an)
        {
            f.Status.Compute_du(f, LS);

            var i = 0;

            // For Bradevia_flexible, shape functions are refreshed before U changes so they match
            // the beta state of the start of the step.
            if (f.BeamTheory == TypeBeamEnum.Bradevia_flexible)
            {
                for (i = 0; i < f.NSections; i++)
                {
                    var fs = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                    f.ComputeShapeFunctions(fs);
                }
            }

            for (var j = 0; j < 12; j++)
            {
                f.Status.U[j] += f.Status.dU[j];
            }

            if (f.NI > 0)
            {
                for (i = 0; i < f.InterfaceKeys.Count; i++)
                {
                    var k = f.InterfaceKeys[i];
                    if (Collections.InterfacesMF.Collection.ContainsKey(k))
                    {
                        var II = Collections.InterfacesMF.Get(f.InterfaceKeys[i])
                            .GetAs<InterfaceMF>();
                        var dUInt = new double[II.DimAffTot];
                        II.Compute_dUElem(LS, ref dUInt);
                        f.ComputedU_int(dUInt);
                        f.UpdateU_int();
                    }
                    else
                    {
                        Logger.Log(
                            "Error in FrameOperations.Incr(): chiave InterfacesMF non trovata, interfKey="
                            + k.ToString(), DebugLevel.Low);
                    }
                }
            }

            // Fiber sections keep a copy of their forces from the start of the iterations in
            // ForcesLast.
            for (i = 0; i < f.NSections; i++)
            {
                var fs = Collections.FrameSections.Get(f.SectionKeys[i]) as FiberFrameSection;
                if (fs != null)
                {
                    fs.Status.ForcesLast = fs.Status.Forces.Clone() as double[];
                }
            }

            var iter = true;
            double Pn, PnOld;
            PnOld = 0;
            var Ps = new List<double>();

            var mi = an.SDB_Tolerance;
            var nmaxiter = 0;
            double mu = 0;
            do
            {
                nmaxiter++;
                // The first pass applies the full kinematic increment to every section; mu is
                // passed as 0 there but is not used in that pass.
                if (nmaxiter == 1)
                {
                    SectionAnalysis(Collections, f, IncrMult, true, mu, false);
                    Pn = ComputeEquivalentAxialLoad2(ref f, Collections);
                }
                else
                {
                    // Later passes first run a trial with mu = 1 that only sets fiber section
                    // state from a cloned deformation vector. If the jump norm grows by more than
                    // 10 %, the step is cut to mu = 0.1·PnOld/(Pn − PnOld); for example, PnOld =
                    // 10 and Pn = 20 give mu = 0.1. The chosen mu is then applied for real.
                    SectionAnalysis(Collections, f, IncrMult, false, 1.0, true);
                    Pn = ComputeEquivalentAxialLoad2(ref f, Collections);
                    if (Pn > 1.1 * PnOld)
                    {
                        mu = 0.1 * PnOld / (Pn - PnOld);
                    }
                    else
                    {
                        mu = 1.0;
                    }

                    SectionAnalysis(Collections, f, IncrMult, false, mu, false);
                    Pn = ComputeEquivalentAxialLoad2(ref f, Collections);
                }

                if (Pn < mi)
                {
                    iter = false;
                }

                // After SDB_MaxIterations passes the loop stops with a logged message, keeping the
                // last section state.
                if (nmaxiter > an.SDB_MaxIterations)
                {
                    Logger.Log("MaxIterations in FrameOperations>UpdateDomain(): frame " + f.Name,
                        DebugLevel.Medium);
                    iter = false;
                }

                PnOld = Pn;
                Ps.Add(Pn);
            } while (iter);

            UpdateBetaParameters(Collections, f);
            if (f.NI > 0)
            {
                for (i = 0; i < f.InterfaceKeys.Count; i++)
                {
                    var k = f.InterfaceKeys[i];
                    if (Collections.InterfacesMF.Collection.ContainsKey(k))
                    {
                        var II = Collections.InterfacesMF.Get(f.InterfaceKeys[i])
                            .GetAs<InterfaceMF>();
                        var dUInt = new double[II.DimAffTot];
                        II.Compute_dUElem(LS, ref dUInt);
                        // With interfaces, the end force increment is K rows 6 to 17 times the six
                        // interface increments and the twelve frame increments.
                        for (var s = 0; s < 12; s++)
                        {
                            for (var j = 0; j < 6; j++)
                            {
                                f.Status.F[s] += f.Status.K.Read(s + 6, j) * dUInt[j];
                            }

                            for (var j = 0; j < 12; j++)
                            {
                                f.Status.F[s] += f.Status.K.Read(s + 6, j + 6) * f.Status.dU[j];
                            }
                        }
                    }
                    else
                    {
                        Logger.Log(
                            "Error in FrameOperations.Incr(): chiave InterfacesMF non trovata, interfKey="
                            + k.ToString(), DebugLevel.Low);
                    }
                }
            }
            else
            {
                var fs = Collections.FrameSections.Get(f.SectionKeys.First()) as FrameSection;
                double f1;
                f1 = Math.Pow(f.L, 3) / fs.GetEIy0();
                f1 = Math.Pow(f.L, 3) / fs.GetEIz0();

                for (i = 0; i < f.NSections; i++)
                {
                    var fs1 = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                    // The span load's section forces (K times its strain term) are taken back out
                    // of the end forces.
                    var dq = new double[4];
                    for (var j = 0; j < 4; j++)
                    {
                        for (var l = 0; l < 4; l++) dq[j] += fs1.K.Read(j, l) * f.ComputeBq(l, fs1, IncrMult);
                    }
                    for (var s = 0; s < 12; s++)
                    {
                        for (var j = 0; j < 4; j++)
                        {
                            f.Status.F[s] += fs1.ReadB(j, s) * (fs1.Status.DeltaForces[j] - dq[j]) * fs1.Length;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For Bradevia_flexible frames only, sets each section's beta as the relative loss of
        /// stiffness, max(0, (EI0 − EI)/EI0), capped at 0.99 for Y and Z, while axial beta is not
        /// capped. For example, EI0 = 1000 and EI = 400 give 0.6. Curvature is fixed to false, so
        /// the adjustment branches are skipped. Beta star and the shape functions are refreshed
        /// afterwards.
        /// </summary>
        private static void
            UpdateBetaParameters(Collections Collections, Objects.Frame f)
        {
            var Curvature = false;

            if (f.BeamTheory == TypeBeamEnum.Bradevia_flexible)
            {
                for (var i = 0; i < f.NSections; i++)
                {
                    var fs = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                    var EI0 = fs.GetEIz0();
                    var EIs1 = fs.GetEIz();
                    var EIs2 = fs.GetESz();
                    var EIs1_n = EIs1;
                    if (Curvature)
                    {
                        if (fs.Status.CumulatedStepDeformations[2] != 0)
                        {
                            EIs1_n += EIs2 * (fs.Status.CumulatedStepDeformations[0] /
                                      fs.Status.CumulatedStepDeformations[2]);
                        }
                    }

                    f.TbetaZ[i] = Math.Max(0.0, (EI0 - EIs1_n) / EI0);
                    if (f.TbetaZ[i] > 0.99)
                    {
                        f.TbetaZ[i] = 0.99;
                    }

                    EI0 = fs.GetEIy0();
                    EIs1 = fs.GetEIy();
                    EIs2 = fs.GetESy();
                    var EIs2_n = EIs1;
                    if (Curvature)
                    {
                        if (fs.Status.CumulatedStepDeformations[1] != 0)
                        {
                            EIs2_n += EIs2 * (fs.Status.CumulatedStepDeformations[0] /
                                      fs.Status.CumulatedStepDeformations[1]);
                        }
                    }

                    f.TbetaY[i] = Math.Max(0.0, (EI0 - EIs2_n) / EI0);
                    if (f.TbetaY[i] > 0.99)
                    {
                        f.TbetaY[i] = 0.99;
                    }

                    var EA = fs.GetEA();
                    var EA0 = fs.GetEA0();
                    f.TbetaX[i] = Math.Max(0.0, (EA0 - EA) / EA0);
                }

                f.UpdateBetaStar();
                for (var i = 0; i < f.NSections; i++)
                {
                    var fs = Collections.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                    f.ComputeShapeFunctions(fs);
                }
            }
        }


        /// <summary>
        /// Updates each section for one pass of updateDomain. On the first pass, every section
        /// receives B·dU plus the span-load term, adds it to its total and cumulated deformations,
        /// updates its domain, and then its displacements and rotations are updated. On later
        /// passes, only Fiber_2D sections get an axial correction of Compute_EpsP times mu: as a
        /// trial on a cloned deformation vector when linesearch is set, otherwise added to their
        /// increments and totals.
        /// </summary>
        private static void SectionAnalysis(Collections Collections, Objects.Frame f, double IncrMult,
            bool PrimaIterazione, double mu,
            bool linesearch)
        {
            double du = 0;
            double dr = 0;
            double dafiber = 0;
            double dafiberT = 0;
            double Diff = 0;
            for (var j = 0; j < f.NSections; j++)
            {
                var fs = Collections.FrameSections.Get(f.SectionKeys[j]) as FrameSection;
                if (PrimaIterazione)
                {
                    for (var i = 0; i < 4; i++)
                    {
                        fs.Status.DeltaDeformations[i] = 0.0;
                        for (var k = 0; k < 12; k++)
                        {
                            fs.Status.DeltaDeformations[i] += fs.ReadB(i, k) * f.Status.dU[k];
                        }

                        fs.Status.DeltaDeformations[i] += f.ComputeBq(i, fs, IncrMult);
                        fs.Status.Deformations[i] += fs.Status.DeltaDeformations[i];
                    }

                    fs.Status.CumulatedStepDeformations[0] += fs.Status.DeltaDeformations[0];
                    fs.Status.CumulatedStepDeformations[1] += fs.Status.DeltaDeformations[1];
                    fs.Status.CumulatedStepDeformations[2] += fs.Status.DeltaDeformations[2];

                    fs.updateDomain(f);
                }
                else
                {
                    if (fs.FrameSectionType == FrameSectionTypeEnum.Fiber_2D)
                    {
                        dafiber = f.Compute_EpsP(fs) * mu;
                        dafiberT = dafiber * fs.Length;

                        if (linesearch)
                        {
                            var Fe = fs.Status.Deformations.Clone() as double[];
                            Fe[0] += dafiber;
                            (fs as FiberFrameSection)
                                .updateDomain(ref f, Fe);
                        }
                        else
                        {
                            fs.Status.DeltaDeformations[0] += dafiber;
                            fs.Status.Deformations[0] += dafiber;
                            fs.Status.CumulatedStepDeformations[0] += dafiber ;
                            fs.updateDomain(f);
                        }
                    }
                }

                if (PrimaIterazione)
                {
                    if (f.NI > 0)
                    {
                        ComputeDisplacemntAndRotation_FrameInteract(ref f, ref fs, j, 1);
                    }
                    else
                    {
                        for (var i = 0; i < 3; i++)
                        {
                            du = 0;
                            dr = 0;
                            for (var k = 0; k < 12; k++)
                            {
                                du += fs.ReadN(i, k) * f.Status.dU[k];
                                dr += fs.ReadNrot(i, k) * f.Status.dU[k];
                            }

                            du += f.ComputeNq(i, fs, IncrMult);
                            dr += f.ComputeNq_rot(i, fs, IncrMult);
                            fs.Status.DisplacementsSx[i] += du;
                            fs.Status.RotationsSx[i] += dr;
                            fs.Status.DisplacementsDx[i] = fs.Status.DisplacementsSx[i];
                            fs.Status.RotationsDx[i] = fs.Status.RotationsSx[i];
                        }
                    }
                }
            }

            Diff = Math.Abs(f.Status.U[8] - f.Status.U[9]);
        }

        /// <summary>
        /// Fills f.Pn, with NSections + 1 entries, with the difference between each section's axial
        /// force and a linear axial profile from the committed end forces, taken over the two
        /// sections at each boundary. The profile is P = -Psx0 + (Pdx + Psx0)·x/L; for example,
        /// Psx0 = 10, Pdx = 20, L = 4 and x = 2 give 5. Each entry is logged.
        /// </summary>
        internal static void ComputeEquivalentAxialLoad(ref Objects.Frame f, Collections coll)
        {
            var Psx0 = f.Status.Fcommitted[8];
            var Pdx = f.Status.Fcommitted[9];
            for (var i = 0; i <= f.NSections; i++)
            {
                if (i == 0)
                {
                    var fs = coll.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                    var P = -Psx0 + (Pdx + Psx0) * fs.Abscissa / f.L;
                    var ForceXX = fs.Status.Forces[0];
                    f.Pn[i] = -P + ForceXX;
                }
                else if (i < f.NSections)
                {
                    var fs = coll.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                    var P = -Psx0 + (Pdx + Psx0) * fs.Abscissa / f.L;
                    var ForceXX = fs.Status.Forces[0];
                    f.Pn[i] = (-P + ForceXX);

                    fs = coll.FrameSections.Get(f.SectionKeys[i - 1]) as FrameSection;
                    P = -Psx0 + (Pdx + Psx0) * fs.Abscissa / f.L;
                    ForceXX = fs.Status.Forces[0];
                    f.Pn[i] += (P - ForceXX);
                }
                else
                {
                    var fs = coll.FrameSections.Get(f.SectionKeys[f.NSections - 1]) as FrameSection;
                    var P = -Psx0 + (Pdx + Psx0) * fs.Abscissa / f.L;
                    var ForceXX = fs.Status.Forces[0];
                    f.Pn[i] = (P - ForceXX);
                }

                Logger.Log("Pn[" + i.ToString() + "] = " + f.Pn[i].ToString(), DebugLevel.Low);
            }
        }

        /// <summary>
        /// Sets f.Pn to the jump in axial force between consecutive sections, with zero at both
        /// ends, and returns the Euclidean norm of the jumps. For example, forces 100, 102 and 101
        /// give jumps 2 and -1 and a norm of √5 ≈ 2.236.
        /// </summary>
        internal static double ComputeEquivalentAxialLoad2(ref Objects.Frame f, Collections coll)
        {
            double ForceXX;
            double PhiPoint = 0;

            for (var i = 0; i <= f.NSections; i++)
            {
                if (i == 0)
                {
                    var fs = coll.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                    ForceXX = fs.Status.Forces[0];
                    f.Pn[i] = 0;
                }
                else if (i < f.NSections)
                {
                    var fs = coll.FrameSections.Get(f.SectionKeys[i]) as FrameSection;
                    ForceXX = fs.Status.Forces[0];
                    f.Pn[i] = ForceXX;
                    fs = coll.FrameSections.Get(f.SectionKeys[i - 1]) as FrameSection;
                    ForceXX = fs.Status.Forces[0];
                    f.Pn[i] -= (ForceXX);
                    PhiPoint += f.Pn[i] * f.Pn[i];
                }
                else
                {
                    var fs = coll.FrameSections.Get(f.SectionKeys[f.NSections - 1]) as FrameSection;
                    ForceXX = fs.Status.Forces[0];
                    f.Pn[i] = 0;
                }
            }

            PhiPoint = Math.Sqrt(PhiPoint);
            return PhiPoint;
        }


        /// <summary>
        /// Adds the current load step's share of the equivalent nodal loads to Fq.
        /// </summary>
        internal static void IncrLocalLoadsApplied(Objects.Frame f, double IncrMult)
        {
            for (var i = 0; i < 12; i++)
            {
                f.Status.Fq[i] += f.P[i] * IncrMult;
            }
        }

        #endregion

        #region Snap

        /// <summary>
        /// Tries each visible frame in turn and stops at the first one that yields a snap point;
        /// when IsComputational is false, only frames without a parent are tried.
        /// </summary>
        internal static bool FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType, Collections collections, Ray ray, float toll, bool PointIsInTopPlane,
    bool PointIsInBottomPlane, bool IsComputational)
        {
            if (!ModelDrawer.FrameSettings.IsVisible)
            {
                return false;
            }

            foreach (var _obj in collections.Frames.Collection.Values)
            {
                if (IsComputational || _obj.ParentTypeElement == ElementTypeEnum.None)
                {
                    if (FindSnap(ref found, ViewDirection, ViewType, collections, _obj, ray, toll, PointIsInTopPlane, PointIsInBottomPlane))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Snaps against the segment between the two end nodes, after the same visibility rule used
        /// for drawing.
        /// </summary>
        private static bool FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType, Collections collections, Objects.Frame t,
            Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            if (!IsVisible(collections, ViewDirection, ViewType, t))
            {
                return false;
            }

            var P = new Vector3[2];
            P[0] = collections.Nodes.Get(t.NodeKey1).GetAs<Node>().Point;
            P[1] = collections.Nodes.Get(t.NodeKey2).GetAs<Node>().Point;
            var ret = ModelSnapOperations.FindSnap(ref found, P, ray, toll, PointIsInTopPlane,
                            PointIsInBottomPlane, true, true);
            P = null;
            return ret;
        }

        #endregion

        #region Load



        /// <summary>
        /// Draws one band for each load-template item that belongs to the given load condition,
        /// each with its own direction and a height scaled by the line-load scale factor. Nothing
        /// is drawn when the template is missing.
        /// </summary>
        public static void DrawLoadLine(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections,
            Objects.Frame g, LineLoadElement l, Color myColor, float Alpha, Color ColorBorder, float ThicknessBorder,
            int IdLoadCondition)
        {
            if (Collections.Templates.ContainsKey(l.IdLoadTemplate))
            {
                var lt = Collections.Templates[l.IdLoadTemplate] as LoadTemplate;
                foreach (var item in lt.LoadtemplateItemList.Values.Where(x => x.IdLoadCondition == IdLoadCondition))
                {
                    var dir = g.GetLoadDirection((ElementLoadDirectionEnum)item.IdLoadDirection, item.DirX, item.DirY, item.DirZ);
                    var value = item.LoadValue * ModelDrawer.GetScaleFactorLoadLine();
                    DrawLoadLinePatch(ref _dev, ref _camera, ref Collections, g, myColor, Alpha, ColorBorder, ThicknessBorder, value, dir);
                }
            }
        }

        /// <summary>
        /// Draws a load band along the frame: its base is offset from the axis by b against the
        /// load direction, so it clears the section, and it extends LoadValue further in that
        /// direction. For example, a direction (0, 0, -1), b = 0.15 and value 0.5 put the base 0.15
        /// above the axis and the outer edge 0.65 above. Arrows run from the outer edge to the
        /// base, along the load.
        /// </summary>
        private static void DrawLoadLinePatch(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections,
            Objects.Frame g, Color BodyColor, float Alpha, Color ColorBorder, float ThicknessBorder, float LoadValue, Vector3 LoadDir)
        {
            var qp = new Vector3[4];
            qp[0] = Collections.Nodes.Get(g.NodeKeys.First()).GetAs<Node>().Point;
            qp[1] = Collections.Nodes.Get(g.NodeKeys.Last()).GetAs<Node>().Point;

            float b = 0;

            if (ModelDrawer.FrameSettings.IsExtruded && Collections.Templates.ContainsKey(g.SectionTemplateKey))
            {
                var fst = Collections.Templates[g.SectionTemplateKey] as FrameSectionTemplateBase;
                b = Math.Max(b, fst.GetMaxDimension() / 2);
            }
            else
            {
                // Without an extruded section, the offset is twice the bold line thickness.
                b = 2 * ModelDrawer.ThicknessBold();
            }

            Vector3 offset = Vector3.Multiply(LoadDir, -b);
            qp[1] += offset;
            qp[0] += offset;

            offset = Vector3.Multiply(LoadDir, -LoadValue);
            qp[2] = qp[1] + offset;
            qp[3] = qp[0] + offset;

            Patch.Draw(ref qp, BodyColor, Alpha, true);
            // The band is filled a second time with reversed winding, so it stays visible from
            // both sides.
            Patch.Draw(qp[3], qp[2], qp[1], qp[0], BodyColor, Alpha);
            Polyline.Draw(ref qp, true, ColorBorder, false);
            ModelDrawer.DrawArrow(qp[3], qp[0], ColorBorder, 1);
            ModelDrawer.DrawArrow(qp[2], qp[1], ColorBorder, 1);
            qp = null;
        }



        #endregion

        #region Excel

        /// <summary>
        /// Column headers for the frame input sheet; the lists for units and values must keep the
        /// same six-column order.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersFrameInput()
        {
            return new List<ExcelHeader>()
            {
                new ExcelHeader("Id",ExcelHeaderTypeEnum.String),
                new ExcelHeader("Node1", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Node2", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Length", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Section",ExcelHeaderTypeEnum.String),
                new ExcelHeader("Type",ExcelHeaderTypeEnum.String)
            };
        }

        /// <summary>
        /// Units for each header, in order; only Length has a unit, "cm".
        /// </summary>
        public static List<object> GetExcelHeadersDimensionFrameInput()
        {
            return new List<object>()
            {
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                "cm",
                DefaultValues.Unitless,
                DefaultValues.Unitless
            };
        }

        /// <summary>
        /// The row order must match the headers. The Type column holds the beam theory for the
        /// Histra solver and the Bradevia type for any other solver.
        /// </summary>
        public static List<object> GetExcelFrameInputValues(Collections collections, Objects.Frame q)
        {
            // Length is the cached f.L and the Section column holds the template's name, not its
            // key.
            var ret = new List<object>();
            ret.Add(q.Name);
            ret.Add(q.NodeKey1.ToString());
            ret.Add(q.NodeKey2.ToString());
            ret.Add(q.L);
            ret.Add(collections.Templates[q.SectionTemplateKey].Name);
            if (Software.IsHistraSolver())
            {
                ret.Add(q.BeamTheory);
            }
            else
            {
                ret.Add(q.TypeBradevia);
            }

            return ret;
        }

        #endregion
        internal static void SetGroupKey(GroupObjects gr, Collections Collections, Objects.Frame frame)
        {
            frame.KeyGroupObjects = gr.Key;
        }

        /// <summary>
        /// Resets the first three cumulated step deformations of every section in the model.
        /// </summary>
        public static void InitFrameParameters(Collections Collections)
        {
            foreach (var fs in Collections.FrameSections.Collection.Values)
            {
                var fsn = fs as FrameSection;
                for (var j = 0; j < 3; j++)
                {
                    fsn.Status.CumulatedStepDeformations[j] = 0.0;
                }
            }
        }
    }
}
