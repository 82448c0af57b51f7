/*
 * Draws the viewport overlays of the model editor: response displacements per element category,
 * line thicknesses and symbol sizes derived from the zoom, screen-aligned snap markers, dashed
 * guide lines, global and local axis triads, area-selection rectangles and stretching handles.
 * Most primitives follow one pattern: a point is taken to screen space with _camera.Project, or
 * built from viewport pixels, and then brought back with _camera.Unproject at depth 0.5, so the
 * overlays share one mid-depth plane. Most shape helpers build their outlines from the four-corner
 * DrawRectangle and repeat corners to get triangles, crosses and single strokes. That method in
 * turn draws solid edges with Polyline.Draw or dashed ones with DrawLineaTratteggiata. DrawOsnap
 * reads the current snap from ModelSnapOperations.SnapFound and picks the marker shape by its
 * SnapType.
 */
using Microsoft.VisualBasic;

using System;
using System.Linq;
using XNALibrary.UIDeviceControl; // componenti dell'interfaccia X-Z
using XNALibrary;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using ResourcesManager;
using XNALibrary.Geometry;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Objects;
using ModelLibrary;

namespace ModelManagement
{
    public static partial class ModelDrawer
    {
        /// <summary>
        /// Each element category draws its displacements only when its settings object is visible,
        /// and the interface category draws two passes, one plain and one named MF.
        /// DrawNodesRupture runs last whatever the settings say, and it is the only call that gets
        /// Collections by reference.
        /// </summary>
        public static void DrawResponseDisplacements(ref Collections Collections)
        {
            if (_restraintSettings.IsVisible)
            {
                DrawRestraintsDisplacements(Collections);
            }

            if (_interfaceSettings.IsVisible)
            {
                DrawInterfacesDisplacements(Collections);
                DrawInterfacesMFDisplacements(Collections);
            }

            if (_quadSettings.IsVisible)
            {
                DrawQuadsDisplacements(Collections);
            }

            if (_fiberSettings.IsVisible)
            {
                DrawFibersDisplacements(Collections);
            }

            if (_vertexSettings.IsVisible)
            {
                DrawVertexesDisplacements(Collections);
            }

            if (_trussSettings.IsVisible)
            {
                DrawTrussDisplacements(Collections);
            }

            if (_frameSettings.IsVisible)
            {
                DrawFrameDisplacements(Collections);
            }

            if (_linkSettings.IsVisible)
            {
                DrawLinkDisplacements(Collections);
            }

            if (_steelBarMeshLineSettings.IsVisible)
            {
                DrawSteelBarDisplacements(Collections);
            }

            if (_solidSettings.IsVisible)
            {
                DrawSolidsDisplacements(Collections);
            }

            if (_slabSettings.IsVisible)
            {
                DrawSlabsDisplacements(Collections);
            }

            DrawNodesRupture(ref Collections);
        }
        /// <summary>
        /// World-space fine line thickness is 0.6% of the zoom span from ZoomScaleFactor, so a span
        /// of 50 units gives 0.3.
        /// </summary>
        private static float ThicknessFineFunction()
        {
            return ZoomScaleFactor() * 0.006f;
        }

        /// <summary>
        /// Reads the stored _ThicknessFine and does no camera work, so it follows a zoom change
        /// only once that field is updated.
        /// </summary>
        public static float ThicknessFine()
        {
            return _ThicknessFine;
        }

        /// <summary>
        /// Bold thickness is 2% of the zoom span, about 3.3 times the fine one, so a span of 50
        /// gives 1.
        /// </summary>
        private static float ThicknessBoldFunction()
        {
            return ZoomScaleFactor() * 0.02f;
        }

        /// <summary>
        /// Stored counterpart of ThicknessBoldFunction, read by the snap markers and the stretching
        /// boxes. Like ThicknessFine, it does not recompute from the camera.
        /// </summary>
        public static float ThicknessBold()
        {
            return _ThicknessBold;
        }

        /// <summary>
        /// Load symbol size is 1% of the zoom span, so a span of 50 gives 0.5.
        /// </summary>
        public static float LoadSizeFunction()
        {
            return ZoomScaleFactor() * 0.01f;
        }

        /// <summary>
        /// Returns the stored _loadSize without recomputing it.
        /// </summary>
        public static float LoadSize()
        {
            return _loadSize;
        }

        /// <summary>
        /// Measures how much world length a fixed screen span covers by unprojecting two pixel
        /// positions at depth 0.5 and returning their 3D distance. Both points take their pixel X
        /// from Viewport.Height, so the span depends only on the viewport height. With a height of
        /// 1000 the points are (100, 900) and (0, 800), about 141 pixels apart. The result grows
        /// when zoomed out and shrinks when zoomed in.
        /// </summary>
        private static float ZoomScaleFactor()
        {
            float paercentageOffset = 0.1f;
            // This is the same screen point DrawAxis uses as the axis centre.
            Vector3 bottomLeft = new Vector3(_camera.Viewport.Height * paercentageOffset, _camera.Viewport.Height * (1f - paercentageOffset), 0.5f);
            Vector3 bottomRight = new Vector3(0f, _camera.Viewport.Height * 0.8f, 0.5f);
            bottomLeft = _camera.Unproject(bottomLeft);
            bottomRight = _camera.Unproject(bottomRight);
            return (bottomLeft - bottomRight).Length();
        }

        /// <summary>
        /// Only the three area-selection modes draw anything. Any other mode falls through the
        /// switch and draws nothing.
        /// </summary>
        private static void DrawRectangleSelector(ModeOfUseEnum ModeOfUse)
        {
            switch (ModeOfUse)
            {
                case ModeOfUseEnum.ModelAreaSelection:
                case ModeOfUseEnum.MeshAreaSelection:
                case ModeOfUseEnum.ModelAreaSelectionFromProject:
                    {
                        float thicknessFine = ThicknessFine();
                        // The four corners combine the X and Y of the press position and the
                        // current mouse position, each unprojected onto the depth-0.5 plane, so
                        // the outline follows the drag in screen space.
                        Vector3 cornerTopLeft = new Vector3(_camera.MousePositionInitial.X, _camera.MousePositionInitial.Y, 0.5f);
                        cornerTopLeft = _camera.Unproject(cornerTopLeft);
                        Vector3 cornerTopRight = new Vector3(_camera.MousePositionCurrent.X, _camera.MousePositionInitial.Y, 0.5f);
                        cornerTopRight = _camera.Unproject(cornerTopRight);
                        Vector3 CornerBottomLeft = new Vector3(_camera.MousePositionInitial.X, _camera.MousePositionCurrent.Y, 0.5f);
                        CornerBottomLeft = _camera.Unproject(CornerBottomLeft);
                        Vector3 CornerBottomRight = new Vector3(_camera.MousePositionCurrent.X, _camera.MousePositionCurrent.Y, 0.5f);
                        CornerBottomRight = _camera.Unproject(CornerBottomRight);
                        // A drag to the right (start X smaller than current X) gives a solid black
                        // outline with thickness argument 0. A drag to the left, or one with no
                        // horizontal movement, gives a dashed blue outline whose dash length is
                        // ten fine thicknesses.
                        if (_camera.MousePositionInitial.X < _camera.MousePositionCurrent.X)
                        {
                            DrawRectangle(cornerTopLeft, cornerTopRight, CornerBottomLeft, CornerBottomRight, 0f, new Color(0, 0, 0), false, 0f, true);
                        }
                        else
                        {
                            DrawRectangle(cornerTopLeft, cornerTopRight, CornerBottomLeft, CornerBottomRight, 0f, new Color(0, 0, 255), true, 10f * thicknessFine, true);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Draws a screen-aligned square centred on a world point, with half side dx. vec_x and
        /// vec_y are the world directions that point right and down on screen, found by
        /// unprojecting the viewport centre and the midpoints of its right and bottom edges. With
        /// dx = 1 the corners sit at point ± vec_x ± vec_y, so the square is 2 units wide along
        /// each screen axis.
        /// </summary>
        private static void DrawRectangle(Vector3 point, float dx, float tick, Color myColor, bool IsDashed, float LenghtDashed = 0f)
        {
            Vector3 origin = _camera.Unproject(new Vector3(_camera.Viewport.Width / 2, _camera.Viewport.Height / 2, 0.5f));
            Vector3 vec_y = _camera.Unproject(new Vector3(_camera.Viewport.Width / 2, _camera.Viewport.Height, 0.5f)) - origin;
            Vector3 vec_x = _camera.Unproject(new Vector3(_camera.Viewport.Width, _camera.Viewport.Height / 2, 0.5f)) - origin;
            // Normalising removes the screen-to-world scale, so dx alone sets the marker size in
            // world units.
            vec_x.Normalize();
            vec_y.Normalize();
            DrawRectangle(point + (dx * (-vec_x - vec_y)), point + (dx * (vec_x - vec_y)), point + (dx * (-vec_x + vec_y)), point + (dx * (vec_x + vec_y)), tick, myColor, IsDashed, LenghtDashed, true);
        }

        /// <summary>
        /// Draws an upside-down T in two calls. The first repeats the lower corners, so it only
        /// strokes the bottom edge from -vec_x+vec_y to vec_x+vec_y. The second collapses each
        /// corner pair, so it only strokes a vertical line from -vec_y to +vec_y through the point.
        /// </summary>
        private static void DrawPerpendicular(Vector3 point, float dx, float tick, Color myColor, bool IsDashed, float LenghtDashed = 0f)
        {
            Vector3 origin = _camera.Unproject(new Vector3(_camera.Viewport.Width / 2, _camera.Viewport.Height / 2, 0.5f));
            var vec_y = _camera.Unproject(new Vector3(_camera.Viewport.Width / 2, _camera.Viewport.Height, 0.5f)) - origin;
            var vec_x = _camera.Unproject(new Vector3(_camera.Viewport.Width, _camera.Viewport.Height / 2, 0.5f)) - origin;
            vec_x.Normalize();
            vec_y.Normalize();
            DrawRectangle(point + (dx * (-vec_x + vec_y)), point + (dx * (vec_x + vec_y)), point + (dx * (-vec_x + vec_y)), point + (dx * (vec_x + vec_y)), tick, myColor, IsDashed, LenghtDashed, true);
            DrawRectangle(point + (dx * -vec_y), point + (dx * -vec_y), point + (dx * vec_y), point + (dx * vec_y), tick, myColor, IsDashed, LenghtDashed, true);
        }

        /// <summary>
        /// The two lower corners are merged at point + dx·vec_y, so the four edges become a
        /// triangle with its flat side on top and its apex below the point, plus one zero-length
        /// edge.
        /// </summary>
        private static void DrawTriangle(Vector3 point, float dx, float tick, Color myColor, bool IsDashed, float LenghtDashed = 0f)
        {
            Vector3 origin = _camera.Unproject(new Vector3(_camera.Viewport.Width / 2, _camera.Viewport.Height / 2, 0.5f));
            var vec_y = _camera.Unproject(new Vector3(_camera.Viewport.Width / 2, _camera.Viewport.Height, 0.5f)) - origin;
            var vec_x = _camera.Unproject(new Vector3(_camera.Viewport.Width, _camera.Viewport.Height / 2, 0.5f)) - origin;
            vec_x.Normalize();
            vec_y.Normalize();
            DrawRectangle(point + (dx * (-vec_x - vec_y)), point + (dx * (vec_x - vec_y)), point + (dx * vec_y), point + (dx * vec_y), tick, myColor, IsDashed, LenghtDashed, true);
        }

        /// <summary>
        /// Two triangles meeting at the point form an hourglass. The first has its flat edge at
        /// -vec_y and its apex on the point; the second has its apex on the point and its flat edge
        /// at +vec_y.
        /// </summary>
        private static void DrawDoubleTriangle(Vector3 point, float dx, float tick, Color myColor, bool IsDashed, float LenghtDashed = 0f)
        {
            Vector3 origin = _camera.Unproject(new Vector3(_camera.Viewport.Width / 2, _camera.Viewport.Height / 2, 0.5f));
            var vec_y = _camera.Unproject(new Vector3(_camera.Viewport.Width / 2, _camera.Viewport.Height, 0.5f)) - origin;
            var vec_x = _camera.Unproject(new Vector3(_camera.Viewport.Width, _camera.Viewport.Height / 2, 0.5f)) - origin;
            vec_x.Normalize();
            vec_y.Normalize();
            DrawRectangle(point + (dx * (-vec_x - vec_y)), point + (dx * (vec_x - vec_y)), point, point, tick, myColor, IsDashed, LenghtDashed, true);
            DrawRectangle(point, point, point + (dx * (-vec_x + vec_y)), point + (dx * (vec_x + vec_y)), tick, myColor, IsDashed, LenghtDashed, true);
        }

        /// <summary>
        /// By default draws an X from two diagonals, each passed as a rectangle with repeated
        /// corners so that only the diagonal is stroked. With isVertical it draws a + along the
        /// screen axes with Polyline.Draw directly, solid whatever IsDashed says.
        /// </summary>
        private static void DrawCroce(Vector3 point, float dx, float tick, Color myColor, bool IsDashed, float LenghtDashed = 0f, bool isVertical = false)
        {
            Vector3 origin = _camera.Unproject(new Vector3(_camera.Viewport.Width / 2, _camera.Viewport.Height / 2, 0.5f));
            var vec_y = _camera.Unproject(new Vector3(_camera.Viewport.Width / 2, _camera.Viewport.Height, 0.5f)) - origin;
            var vec_x = _camera.Unproject(new Vector3(_camera.Viewport.Width, _camera.Viewport.Height / 2, 0.5f)) - origin;
            vec_x.Normalize();
            vec_y.Normalize();
            if (isVertical == true)
            {
                Polyline.Draw(point + (dx * (vec_y)), point - (dx * (vec_y)), myColor, tick, true);
                Polyline.Draw(point + (dx * (vec_x)), point - (dx * (vec_x)), myColor, tick, true);
            }
            else
            {
                // This diagonal runs from -vec_x+vec_y to vec_x-vec_y. Its half length is dx·√2,
                // so with dx = 1 each diagonal is about 2.83 long.
                DrawRectangle(point + (dx * (-vec_x + vec_y)), point + (dx * (vec_x - vec_y)), point + (dx * (-vec_x + vec_y)), point + (dx * (vec_x - vec_y)), tick, myColor, IsDashed, LenghtDashed, true);
                DrawRectangle(point + (dx * (-vec_x - vec_y)), point + (dx * (vec_x + vec_y)), point + (dx * (-vec_x - vec_y)), point + (dx * (vec_x + vec_y)), tick, myColor, IsDashed, LenghtDashed, true);
            }
        }

        /// <summary>
        /// Strokes the four edges in the order top, right, bottom, left. The corners need not form
        /// a real rectangle: the other helpers pass repeated corners to get triangles, crosses and
        /// single lines, and the resulting zero-length or doubled edges are drawn as given.
        /// </summary>
        private static void DrawRectangle(Vector3 CornerTopLeft3D, Vector3 CornerTopRight3D, Vector3 CornerBottomLeft3D, Vector3 CornerBottomRight3D, float tick, Color myColor, bool IsDashed, float LenghtDashed = 0f, bool DrawAlways = false)
        {
            if (!IsDashed)
            {
                Polyline.Draw(CornerTopLeft3D, CornerTopRight3D, myColor, tick, DrawAlways);
                Polyline.Draw(CornerTopRight3D, CornerBottomRight3D, myColor, tick, DrawAlways);
                Polyline.Draw(CornerBottomLeft3D, CornerBottomRight3D, myColor, tick, DrawAlways);
                Polyline.Draw(CornerTopLeft3D, CornerBottomLeft3D, myColor, tick, DrawAlways);
            }
            else
            {
                // A dash length of 0 means none was given, so it defaults to ten thicknesses; for
                // example, tick 0.02 gives 0.2.
                if (LenghtDashed == default)
                {
                    LenghtDashed = 10f * tick;
                }

                DrawLineaTratteggiata(CornerTopLeft3D, CornerTopRight3D, LenghtDashed, tick, myColor, DrawAlways);
                DrawLineaTratteggiata(CornerTopRight3D, CornerBottomRight3D, LenghtDashed, tick, myColor, DrawAlways);
                DrawLineaTratteggiata(CornerBottomLeft3D, CornerBottomRight3D, LenghtDashed, tick, myColor, DrawAlways);
                DrawLineaTratteggiata(CornerTopLeft3D, CornerBottomLeft3D, LenghtDashed, tick, myColor, DrawAlways);
            }
        }

        /// <summary>
        /// Splits p1→p2 into pieces of length dx and draws only the even-numbered ones, so dashes
        /// and gaps are both dx long and the line starts with a dash. For a length of 1 and dx =
        /// 0.3: [0,0.3] is drawn, [0.3,0.6] skipped, [0.6,0.9] drawn and [0.9,1] skipped, and then
        /// counter equals the length and the loop ends. If p1 equals p2 the length is 0 and nothing
        /// is drawn.
        /// </summary>
        private static void DrawLineaTratteggiata(Vector3 p1, Vector3 p2, float dx, float Tickness, Color myColor, bool DrawAlways = false)
        {
            Vector3 p3 = p1;
            Vector3 p4;
            Vector3 dir12 = p2 - p1;
            float lenght = dir12.Length();
            // Starting one step below zero makes the first iteration's addition land on 0.
            float accumulatoDiLunghezza = -dx;
            float counter = 0f;
            dir12.Normalize();
            int i = -1;
            while (counter < lenght)
            {
                i += 1;
                accumulatoDiLunghezza = accumulatoDiLunghezza + dx;
                // Clamping to the length keeps the last piece from running past p2.
                counter = Math.Min(accumulatoDiLunghezza + dx, lenght);
                p3 = p1 + Vector3.Multiply(dir12, accumulatoDiLunghezza);
                p4 = p1 + Vector3.Multiply(dir12, counter);
                if (i % 2 == 0)
                {
                    Polyline.Draw(p3, p4, myColor, Tickness, DrawAlways);
                }

                // Caps the loop at 1002 pieces, of which 501 are dashes. With a dx of zero,
                // counter never grows, so this break is what ends the loop.
                if (i > 1000)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Draws a dash-dot line along p1→p2 with dash length dx. There is no iteration cap, so it
        /// needs a positive dx to finish. Even passes draw a dash of length dx and odd passes a dot
        /// of 0.25·dx. With dx = 1: dash [0,1], dot [1.375,1.625], next dash [2.375,3.375]. The
        /// pattern repeats every 2.375, with a 0.375 gap before each dot and a 0.75 gap after it.
        /// </summary>
        private static void DrawLineaTrattoPunto(Vector3 p1, Vector3 p2, float dx, float Tickness, Color myColor)
        {
            Vector3 dir12 = p2 - p1;
            float lenght = dir12.Length();
            float accumulatoDiLunghezza = -dx;
            float counter = 0f;
            dir12.Normalize();
            float deltaPunta = 0.25f;
            float deltaSpazio = 0.5f * (1f - deltaPunta);
            float distanceSingleStep = 1f + deltaSpazio;
            int i = -1;
            while (counter < lenght)
            {
                i += 1;
                if (i % 2 == 0)
                {
                    accumulatoDiLunghezza = accumulatoDiLunghezza + dx;
                    counter = Math.Min(accumulatoDiLunghezza + dx, lenght);
                    Vector3 p3 = p1 + Vector3.Multiply(dir12, accumulatoDiLunghezza);
                    Vector3 p4 = p1 + Vector3.Multiply(dir12, counter);
                    Polyline.Draw(p3, p4, myColor, Tickness, false);
                }
                else
                {
                    accumulatoDiLunghezza = accumulatoDiLunghezza + (dx * distanceSingleStep);
                    counter = Math.Min(accumulatoDiLunghezza + (dx * deltaPunta), lenght);
                    Vector3 p3 = p1 + Vector3.Multiply(dir12, accumulatoDiLunghezza);
                    Vector3 p4 = p1 + Vector3.Multiply(dir12, counter);
                    Polyline.Draw(p3, p4, myColor, Tickness, false);
                    // This counter only drives the loop test; the next dash's start comes from
                    // accumulatoDiLunghezza.
                    counter = Math.Min(counter + (dx * deltaSpazio), lenght);
                }
            }
        }

        /// <summary>
        /// Draws the global X, Y, Z triad, each axis a coloured part out to 50 fine thicknesses and
        /// a thinner grey part from there to 150. The triad sits at the screen point a tenth of the
        /// viewport height in from the left and up from the bottom, unprojected at depth 0.5,
        /// unless _origineGlobalAxisInZeroPosition moves it to the world origin. With a fine
        /// thickness of 0.1, each axis is 15 long with a coloured part of 5.
        /// </summary>
        private static void DrawAxis()
        {
            // Calcolo dettagli Punto Zero modello 

            float paercentageOffset = 0.1f;
            Vector3 AxesCenter = new Vector3(_camera.Viewport.Height * paercentageOffset, _camera.Viewport.Height * (1f - paercentageOffset), 0.5f);
            AxesCenter = _camera.Unproject(AxesCenter);
            float singlePolyLineThickness = ThicknessFine();
            float thicknessCono = 3 * singlePolyLineThickness;
            float thicknessCilindro = 1.5f * singlePolyLineThickness;
            float lunghezzaArrow = 50 * singlePolyLineThickness;
            float lunghezzaCilindro = 150 * singlePolyLineThickness;
            int numLato = 15;
            if (_origineGlobalAxisInZeroPosition == true)
                AxesCenter = Vector3.Zero;
            Color ConeColour, CylinderColour;
            CylinderColour = Color.Gray;
            // Asse X
            ConeColour = Color.Red;
            // Each call passes equal end sizes, so each part has a constant section, and the
            // coloured part is twice as thick as the grey one.
            XNALibrary.Geometry.Cone.Draw(AxesCenter, new Vector3(lunghezzaArrow, 0f, 0f) + AxesCenter, thicknessCono, thicknessCono, ConeColour, numLato, 1f);
            XNALibrary.Geometry.Cone.Draw(new Vector3(lunghezzaArrow, 0f, 0f) + AxesCenter, new Vector3(lunghezzaCilindro, 0f, 0f) + AxesCenter, thicknessCilindro, thicknessCilindro, CylinderColour, numLato, 1f);
            // Asse Y
            ConeColour = Color.LightGreen;
            XNALibrary.Geometry.Cone.Draw(AxesCenter, new Vector3(0f, lunghezzaArrow, 0f) + AxesCenter, thicknessCono, thicknessCono, ConeColour, numLato, 1f);
            XNALibrary.Geometry.Cone.Draw(new Vector3(0f, lunghezzaArrow, 0f) + AxesCenter, new Vector3(0f, lunghezzaCilindro, 0f) + AxesCenter, thicknessCilindro, thicknessCilindro, CylinderColour, numLato, 1f);
            // Asse Z
            ConeColour = Color.Blue;
            XNALibrary.Geometry.Cone.Draw(AxesCenter, new Vector3(0f, 0f, lunghezzaArrow) + AxesCenter, thicknessCono, thicknessCono, ConeColour, numLato, 1f);
            XNALibrary.Geometry.Cone.Draw(new Vector3(0f, 0f, lunghezzaArrow) + AxesCenter, new Vector3(0f, 0f, lunghezzaCilindro) + AxesCenter, thicknessCilindro, thicknessCilindro, CylinderColour, numLato, 1f);
        }

        /// <summary>
        /// Draws an arrow from p1 to p2 scaled by its own length L: a shaft of size L/20 over the
        /// first 60%, then a head that starts at 2.5·L/20 and narrows to 0 at p2. For L = 10 the
        /// shaft has size 0.5 from 0 to 6, and the head starts at 1.25. A zero-length arrow gives
        /// zero sizes.
        /// </summary>
        public static void DrawArrow(Vector3 p1, Vector3 p2, Color colorAxis, float alpha = 1f)
        {
            int numLato = 5;
            float maxDistance = (p2 - p1).Length() / 20f;
            Vector3 p3 = 0.6f * (p2 - p1) + p1;
            XNALibrary.Geometry.Cone.Draw(p1, p3, maxDistance, maxDistance, colorAxis, numLato, alpha);
            XNALibrary.Geometry.Cone.Draw(p3, p2, 2.5f * maxDistance, 0f, colorAxis, numLato, alpha);
        }

        /// <summary>
        /// Works like DrawArrow with the shaft running to 70%, plus a second head from 40% to 70%
        /// laid over the shaft, so two heads point the same way. For L = 10 the heads span 4–7 and
        /// 7–10.
        /// </summary>
        public static void DrawBiArrow(Vector3 p1, Vector3 p2, Color colorAxis, float alpha = 1f)
        {
            int numLato = 5;
            float maxDistance = (p2 - p1).Length() / 20f;
            Vector3 p3 = 0.7f * (p2 - p1) + p1;
            Vector3 p4 = 0.4f * (p2 - p1) + p1;
            XNALibrary.Geometry.Cone.Draw(p1, p3, maxDistance, maxDistance, colorAxis, numLato, alpha);
            XNALibrary.Geometry.Cone.Draw(p3, p2, 2.5f * maxDistance, 0f, colorAxis, numLato, alpha);
            XNALibrary.Geometry.Cone.Draw(p4, p3, 2.5f * maxDistance, 0f, colorAxis, numLato, alpha);
        }

        /// <summary>
        /// Draws a local triad at the reference system's origin shifted by offset: red, green and
        /// blue arrows along e1, e2 and e3, each scaled by 50 fine thicknesses. The arrow lengths
        /// therefore also follow the length of each e vector.
        /// </summary>
        public static void DrawReferenceSystem(ReferenceSystem ReferenceSystem, Vector3 offset, float LengthArrow)
        {
            // Modifica per traslare di un delta
            offset = offset + ReferenceSystem.Origin;
            float singlePolyLineThickness = ThicknessFine();
            float T = 50 * singlePolyLineThickness;
            DrawArrow(offset, offset + ReferenceSystem.e1 * T, Color.Red, 1f);            // asse x
            DrawArrow(offset, offset + ReferenceSystem.e2 * T, Color.LightGreen, 1f);    // asse y
            DrawArrow(offset, offset + ReferenceSystem.e3 * T, Color.Blue, 1f);            // asse z
        }

        private static void DrawOsnap(ref Collections Collections, ModeOfUseEnum ModeOfUse)
        {
            // No snap marker is drawn in the deletion or selection modes.
            if (ModeOfUse is ModeOfUseEnum.ModelDeleteElement || ModeOfUse is ModeOfUseEnum.ModelSelection || ModeOfUse is ModeOfUseEnum.ModelAreaSelection || ModeOfUse is ModeOfUseEnum.ModelDeleteElementFromProject || ModeOfUse is ModeOfUseEnum.ModelAreaSelectionFromProject)
            {
                return;
            }

            // In stretching, the marker is hidden when ModelDesigner.Nodes is empty and nothing is
            // selected, or when there are nodes and exactly one element is selected. Every other
            // combination falls through to drawing.
            if (ModeOfUse is ModeOfUseEnum.ModelStretching)
            {
                if (!(ModelDesigner.Nodes.Count > 0))
                {
                    if (ModelDesigner.ElementsSelected.Count() == 0)
                    {
                        return;
                    }
                }
                else if (ModelDesigner.ElementsSelected.Count() == 1)
                {
                    return;
                }
            }

            float singlePolyLineThickness = ThicknessBold();
            Color snapColor = Color.Blue;
            Vector3 snapPoint = Vector3.Zero;
            // The snap point is projected to screen and brought back at depth 0.5. It keeps its
            // on-screen position but moves onto the same plane as the other overlays, where the
            // dx-based marker sizes are measured.
            if (ModelSnapOperations.SnapFound.SnapType != SnapTypeEnum.None)
            {
                snapPoint = ModelSnapOperations.SnapFound.Point;
                snapPoint = _camera.Project(snapPoint);
                snapPoint.Z = 0.5f;
                snapPoint = _camera.Unproject(snapPoint);
            }

            // Marker size is five bold thicknesses in every case. Intersection adds two grey guide
            // lines, one for each pair Pt1–Pt2 and Pt3–Pt4, while line/arc projection and tangent
            // add one from Pt1–Pt2. None and any other type reach the default branch and draw
            // nothing.
            switch (ModelSnapOperations.SnapFound.SnapType)
            {
                case SnapTypeEnum.EndPoint:
                    {
                        DrawRectangle(snapPoint, singlePolyLineThickness * 5f, singlePolyLineThickness, snapColor, false);
                        break;
                    }

                case SnapTypeEnum.MidlePoint:
                    {
                        DrawTriangle(snapPoint, singlePolyLineThickness * 5f, singlePolyLineThickness, snapColor, false);
                        break;
                    }

                case SnapTypeEnum.PerpendicularPoint:
                    {
                        DrawPerpendicular(snapPoint, singlePolyLineThickness * 5f, singlePolyLineThickness, snapColor, false);
                        break;
                    }

                case SnapTypeEnum.IntersectionPoint:
                    {
                        DrawCroce(snapPoint, singlePolyLineThickness * 5f, singlePolyLineThickness, snapColor, false);
                        DrawLineaTratteggiataSnap(snapPoint, ModelSnapOperations.SnapFound.Pt1, ModelSnapOperations.SnapFound.Pt2, singlePolyLineThickness);
                        DrawLineaTratteggiataSnap(snapPoint, ModelSnapOperations.SnapFound.Pt3, ModelSnapOperations.SnapFound.Pt4, singlePolyLineThickness);
                        break;
                    }
                case SnapTypeEnum.ProjectionPointToLine:
                case SnapTypeEnum.ProjectionPointToArc:
                    {
                        DrawDoubleTriangle(snapPoint, singlePolyLineThickness * 5f, singlePolyLineThickness, snapColor, false);
                        DrawLineaTratteggiataSnap(snapPoint, ModelSnapOperations.SnapFound.Pt1, ModelSnapOperations.SnapFound.Pt2, singlePolyLineThickness);
                        break;
                    }

                case SnapTypeEnum.Tangent:
                    {
                        DrawPerpendicular(snapPoint, singlePolyLineThickness * 5f, singlePolyLineThickness, snapColor, false);
                        DrawLineaTratteggiataSnap(snapPoint, ModelSnapOperations.SnapFound.Pt1, ModelSnapOperations.SnapFound.Pt2, singlePolyLineThickness);
                        break;
                    }
                case SnapTypeEnum.NearPoint:
                    {
                        DrawDoubleTriangle(snapPoint, singlePolyLineThickness * 5f, singlePolyLineThickness, snapColor, false);
                        break;
                    }

                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Works in screen space. The node nearer to pp on screen is handed, with pp and the
        /// viewport bounds, to ModelOperations.CheckIfLineIntersectRectangleView. The two screen
        /// points it returns are unprojected at depth 0.5 and drawn as a grey dashed line with
        /// dashes of ten thicknesses.
        /// </summary>
        private static void DrawLineaTratteggiataSnap(Vector3 pp, Vector3 node1, Vector3 node2, float tick)
        {
            // WPF projection defined with X towards right, Y towards bottom and Z = 0 to 1 from system to user
            node1 = _camera.Project(node1);
            node2 = _camera.Project(node2);
            pp = _camera.Project(pp);
            Vector3 pt1New;
            Vector3 pt2New;
            // Ties go to node2.
            if ((node1 - pp).Length() < (node2 - pp).Length())
            {
                ModelOperations.CheckIfLineIntersectRectangleView(node1, pp, 0f, _camera.Viewport.Width, 0f, _camera.Viewport.Height, out pt1New, out pt2New);
            }
            else
            {
                ModelOperations.CheckIfLineIntersectRectangleView(node2, pp, 0f, _camera.Viewport.Width, 0f, _camera.Viewport.Height, out pt1New, out pt2New);
            }

            // The depth from Project is replaced, so both ends land on the overlay plane before
            // unprojecting.
            pt1New.Z = 0.5f;
            pt2New.Z = 0.5f;
            pt1New = _camera.Unproject(pt1New);
            pt2New = _camera.Unproject(pt2New);
            DrawLineaTratteggiata(pt1New, pt2New, tick * 10f, tick, Color.Gray, true);
        }
        /// <summary>
        /// Runs only in model or mesh stretching and draws a square handle on each node of the
        /// element being stretched, for quads, frames, slabs and barrel vaults; other element types
        /// draw nothing. The node at position BasePointKey within NodeKeys gets the selected colour
        /// and the others the unselected one. BasePointKey is compared with the index i, not with
        /// the node key itself.
        /// </summary>
        private static void DrawElementSelectedInStretching(Collections collections, ModeOfUseEnum ModeOfUse)
        {
            if (ModeOfUse is ModeOfUseEnum.ModelStretching || ModeOfUse is ModeOfUseEnum.MeshStretching)
            {
                Vector3 tmpPoint;
                Color myColor;
                switch (ModelStretching.ElementSelected.TypeElem)
                {
                    case ElementTypeEnum.Quad:
                        {
                            Objects.GeometryPanel surface = ModelStretching.ElementSelected.GetAs<Objects.GeometryPanel>();
                            // The bound is Count() - 1 with <=, so an element with no node keys
                            // draws nothing.
                            for (int i = 0, loopTo = surface.NodeKeys.Count() - 1; i <= loopTo; i++)
                            {
                                // Node positions are looked up by key in the passed collections,
                                // and DrawBox then draws the handle in screen space.
                                tmpPoint = collections.Nodes.Get(surface.NodeKeys[i]).GetAs<Node>().Point;
                                if (ModelStretching.BasePointKey != null && ModelStretching.BasePointKey == i)
                                {
                                    myColor = _colorNodeSelected;
                                }
                                else
                                {
                                    myColor = _colorNodeNotSelected;
                                }

                                tmpPoint = _camera.Project(tmpPoint);
                                DrawBox(tmpPoint, myColor);
                            }

                            break;
                        }

                    case ElementTypeEnum.Frame:
                        {
                            Objects.GeometryFrame frame = ModelStretching.ElementSelected.GetAs<Objects.GeometryFrame>();
                            for (int i = 0, loopTo1 = frame.NodeKeys.Count() - 1; i <= loopTo1; i++)
                            {
                                tmpPoint = collections.Nodes.Get(frame.NodeKeys[i]).GetAs<Node>().Point;
                                if (ModelStretching.BasePointKey != null && ModelStretching.BasePointKey == i)
                                {
                                    myColor = _colorNodeSelected;
                                }
                                else
                                {
                                    myColor = _colorNodeNotSelected;
                                }

                                tmpPoint = _camera.Project(tmpPoint);
                                DrawBox(tmpPoint, myColor);
                            }

                            break;
                        }

                    case ElementTypeEnum.Slab:
                        {
                            Objects.GeometrySlab slab = ModelStretching.ElementSelected.GetAs<Objects.GeometrySlab>();
                            for (int i = 0, loopTo2 = slab.NodeKeys.Count() - 1; i <= loopTo2; i++)
                            {
                                tmpPoint = collections.Nodes.Get(slab.NodeKeys[i]).GetAs<Node>().Point;
                                if (ModelStretching.BasePointKey != null && ModelStretching.BasePointKey == i)
                                {
                                    myColor = _colorNodeSelected;
                                }
                                else
                                {
                                    myColor = _colorNodeNotSelected;
                                }

                                tmpPoint = _camera.Project(tmpPoint);
                                DrawBox(tmpPoint, myColor);
                            }

                            break;
                        }

                    case ElementTypeEnum.BarrelVault:
                        {
                            Objects.BarrelVault tunnel = ModelStretching.ElementSelected.GetAs<Objects.BarrelVault>();
                            for (int i = 0, loopTo3 = tunnel.NodeKeys.Count() - 1; i <= loopTo3; i++)
                            {
                                tmpPoint = collections.Nodes.Get(tunnel.NodeKeys[i]).GetAs<Node>().Point;
                                if (ModelStretching.BasePointKey != null && ModelStretching.BasePointKey == i)
                                {
                                    myColor = _colorNodeSelected;
                                }
                                else
                                {
                                    myColor = _colorNodeNotSelected;
                                }

                                tmpPoint = _camera.Project(tmpPoint);
                                DrawBox(tmpPoint, myColor);
                            }

                            var singlePolyLineThickness = ThicknessBold();
                            // Barrel vaults have two more handles, NodeInKey1 and NodeInKey2. Their
                            // colour comes from each node's Selected flag, not from BasePointKey.
                            if (tunnel.NodeInKey1.Selected)
                            {
                                myColor = _colorNodeSelected;
                            }
                            else
                            {
                                myColor = _colorNodeNotSelected;
                            }

                            // The extra handles use the node's own Point directly instead of a
                            // lookup in collections.
                            tmpPoint = _camera.Project(tunnel.NodeInKey1.Point);
                            DrawBox(tmpPoint, myColor);
                            if (tunnel.NodeInKey2.Selected)
                            {
                                myColor = _colorNodeSelected;
                            }
                            else
                            {
                                myColor = _colorNodeNotSelected;
                            }

                            tmpPoint = _camera.Project(tunnel.NodeInKey2.Point);
                            DrawBox(tmpPoint, myColor);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Expects a point already in screen pixels and ignores its Z. The four corners sit ±10
        /// pixels around it and are unprojected at depth 0.5, so the handle stays a 20-by-20-pixel
        /// square at any zoom, while its line thickness still follows ThicknessBold.
        /// </summary>
        private static void DrawBox(Vector3 point, Color myColor)
        {
            float thickness = ThicknessBold();
            float dx = 10f;
            Vector3 cornerTopLeft = new Vector3(point.X - dx, point.Y + dx, 0.5f);
            cornerTopLeft = _camera.Unproject(cornerTopLeft);
            Vector3 cornerTopRight = new Vector3(point.X + dx, point.Y + dx, 0.5f);
            cornerTopRight = _camera.Unproject(cornerTopRight);
            Vector3 CornerBottomLeft = new Vector3(point.X - dx, point.Y - dx, 0.5f);
            CornerBottomLeft = _camera.Unproject(CornerBottomLeft);
            Vector3 CornerBottomRight = new Vector3(point.X + dx, point.Y - dx, 0.5f);
            CornerBottomRight = _camera.Unproject(CornerBottomRight);
            Polyline.Draw(cornerTopLeft, cornerTopRight, myColor, thickness, false);
            Polyline.Draw(cornerTopRight, CornerBottomRight, myColor, thickness, false);
            Polyline.Draw(CornerBottomLeft, CornerBottomRight, myColor, thickness, false);
            Polyline.Draw(cornerTopLeft, CornerBottomLeft, myColor, thickness, false);
        }
    }
}
