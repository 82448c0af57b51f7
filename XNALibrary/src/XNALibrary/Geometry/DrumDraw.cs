/*
 * Builds the wall of an elliptical tube of given thickness out of flat four-corner patches. The
 * same mesh is used to draw the tube, to hit-test it against a pick ray or a screen selection
 * window, and to bound an angular opening cut into it with a sphere. Each drawing, picking and
 * bounding method follows one path. Angles in degrees become radians, through GetTeta for
 * openings. The axial extent is one band between the two heights in xx, and the angular span is
 * cut into Np+1 steps, or one step for the sphere. GetThickness sets inner and outer radii, _y and
 * _z place each corner in a local frame with X along the axis, and the matrix from
 * GetRotoTranslationMatrix maps it into world space. The static corner and angle fields are
 * scratch state shared by all methods, which reset _theta and _dtheta on entry, so calls must run
 * one at a time.
 */
namespace XNALibrary.Geometry
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Collections.Generic;
    using UtilityLibrary.Matematics;
    using UtilityLibrary.Tipi;
    using XNALibrary.UIDeviceControl;
    using UtilityLibrary;
    using Microsoft.Xna.Framework.Input.Touch;
    using EventLoggerAndDebug;

    /// <summary>
    /// This class create a tube as a succession of patchs with sharp edges.
    /// </summary>
    public static class DrumDraw
    {
        // Semi-variabili di classe
        static Vector3 _punto1;
        /// <summary>
        /// _punto1 to _punto4 hold the four corners of the patch being built. Every block
        /// overwrites all four before passing them on, so no value is meant to survive from one
        /// patch or call to the next.
        /// </summary>
        static Vector3 _punto2;
        static Vector3 _punto3;
        static Vector3 _punto4;
        /// <summary>
        /// Current angle parameter of the sweep, in radians. Patch builders step it forward by
        /// _dtheta and back again, so each block ends with it at the start of its segment.
        /// </summary>
        static Single _theta;
        /// <summary>
        /// Angular width of one segment: the span divided by Np+1 in the drawing and picking
        /// methods, or the whole span in the bounding-sphere method.
        /// </summary>
        static Single _dtheta;
        static int _Np;
        #region semi-functions for drawing

        /// <summary>
        /// Local Y coordinate of a cross-section point at parameter T: R scaled by
        /// Operations.Cos(T). Paired with _z and a different radius, as in _y(Ro1,T) and _z(Ro2,T),
        /// it traces an ellipse with semi-axis Ro1 along Y and Ro2 along Z; equal radii give a
        /// circle.
        /// </summary>
        public static Single _y(Single R, Single T)
        {
            return R * (Operations.Cos(T));
        }
        /// <summary>
        /// Local Z coordinate at parameter T: R scaled by Operations.Sin(T), the partner of _y.
        /// </summary>
        public static Single _z(Single R, Single T)
        {
            return R * (Operations.Sin(T));
        }
        /// <summary>
        /// Turns a direction angle alfa (radians, in the Y-Z plane) into the ellipse parameter
        /// theta whose point lies on that direction. Callers pass (R2, R1, alfa) to match points
        /// built as y = R1 cos theta, z = R2 sin theta. Example: R1 = 1, R2 = 2, alfa = π/4 gives
        /// 1.414 / sqrt(2 + 0.5) = 0.894, so theta = 0.4636 rad. The point (cos 0.4636, 2 sin
        /// 0.4636) = (0.894, 0.894) does lie at 45°. With equal radii theta equals alfa.
        /// </summary>
        public static Single GetTeta(Single r1, Single r2, Single alfa)
        {
            // Math.Acos only returns 0 to π, which settles the sign of the cosine but not of the
            // sine; the next step handles the lower half. If both radii are zero the quotient is
            // 0/0 and theta becomes NaN.
            Single theta = (Single)Math.Acos(r1 * Math.Cos(alfa) / Math.Sqrt(Math.Pow(r1 * Math.Cos(alfa), 2) + Math.Pow(r2 * Math.Sin(alfa), 2)));
            // For alfa past π the point has a negative sine, so the angle is mirrored to 2π −
            // theta. Alfa exactly π stays π from acos(−1). Inputs are assumed to lie in 0 to 2π,
            // which callers get from degrees 0 to 360.
            if (alfa > Math.PI)
            {
                theta = Convert.ToSingle((2 * Math.PI) - theta);
            }
            return theta;
        }
        /// <summary>
        /// Wall thickness at axial position z on a drum of height h, chosen by ThicknessLaw.
        /// Constant returns ThicknessBase everywhere. Linear interpolates from ThicknessBase at z =
        /// 0 to ThicknessTop at z = h.
        /// </summary>
        public static Single GetThickness(Single ThicknessBase, Single ThicknessMidle, Single ThicknessTop, Single h, Single z, ThicknessLawEnum ThicknessLaw)
        {
            // Starting at 0 means any law value not matched below yields a zero-thickness wall, so
            // inner and outer radii coincide.
            Single thick = 0;
            switch (ThicknessLaw)
            {
                case ThicknessLawEnum.Constant:
                    thick = ThicknessBase;
                    break;
                case ThicknessLawEnum.Linear:
                    Single thicknessPoint1 = ThicknessBase;
                    Single thicknessPoint2 = ThicknessTop;
                    Single condition1 = 0;
                    Single condition2 = h;
                    Single x1 = thicknessPoint1;
                    // Straight line through (0, ThicknessBase) and (h, ThicknessTop). Example:
                    // base 10, top 4, h 200, z 100 gives (4 − 10)/200 × 100 + 10 = 7. A z outside
                    // 0..h extrapolates. With h = 0 the slope divides by zero: equal ends give
                    // NaN, and at z = 0 an infinite slope times zero is NaN as well.
                    thick = ((thicknessPoint2 - thicknessPoint1) / (condition2 - condition1)) * (z - condition1) + x1;
                    break;
            }

            // NaN is only logged at error level and is still returned, so callers build NaN radii
            // and corners from it.
            if (Single.IsNaN(thick))
            {
                Logger.Log("Error in XNALibrary>Geometry>DrumDraw>GetThickness: thick isNaN", DebugLevel.Error);
            }

            return thick;
        }

        #endregion

        #region drawing

        /// <summary>
        /// Draw a drum with sharp edges
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="Camera"></param>
        /// <param name="Centro1"></param>
        /// <param name="Centro2"></param>
        /// <param name="e1"></param>
        /// <param name="e2"></param>
        /// <param name="e3"></param>
        /// <param name="origin"></param>
        /// <param name="R1"></param>
        /// <param name="R2"></param>
        /// <param name="angleFirst"></param>
        /// <param name="angleLast"></param>
        /// <param name="ThicknessLaw"></param>
        /// <param name="ThicknessBottom"></param>
        /// <param name="ThicknessMidle"></param>
        /// <param name="ThicknessTop"></param>
        /// <param name="ColorBody"></param>
        /// <param name="AlphaBody"></param>
        /// <param name="ColorBorder"></param>
        /// <param name="ThicknessBorder"></param>
        /// <param name="Np"></param>
        /// <param name="Nv"></param>
        public static void Draw(ref GraphicsDevice dev, ref Camera Camera,
                                Vector3 Centro1, Vector3 Centro2, Vector3 e1, Vector3 e2, Vector3 e3, Vector3 origin,
                                Single R1, Single R2, Single angleFirst, Single angleLast, ThicknessLawEnum ThicknessLaw, Single ThicknessBottom, Single ThicknessMidle, Single ThicknessTop, Color ColorBody, Single AlphaBody, Color ColorBorder, Single ThicknessBorder, int Np = 6, int Nv = 6)
        {
            // Multiplying an XNA Color by a float scales all four channels, alpha included.
            // AlphaBody 0.5 halves both colour and opacity, and this value goes to every body
            // patch below.
            ColorBody = ColorBody * AlphaBody;
            // The empty catch swallows any exception, so the rest of the drum is skipped without
            // notice.
            try
            {
                bool brd = false;
                // The check runs on the degree values, before the conversion below. A span under
                // 360 leaves the tube open, so brd turns on the flat faces that close the two cut
                // ends. Example: 0 to 270 draws them, 0 to 360 does not.
                if (angleLast - angleFirst < 360)
                    brd = true;

                // From here on angles are radians, as _y, _z and _theta expect.
                angleFirst = angleFirst / 180 * (Single)Math.PI;
                angleLast = angleLast / 180 * (Single)Math.PI;
                // Height is the distance between the two centres. Only its length is used;
                // placement in space comes from the matrix built from e1, e2, e3 and origin.
                Single altezzaCilindro = (Centro2 - Centro1).Length();


                Single Ro1, Ro2, Ro3, Ro4, Ri1, Ri2, Ri3, Ri4;
                // Nx is the number of axial bands. At 1 the loop over i runs once, xx holds just 0
                // and the height, and the bottom and top ring conditions below both hold on the
                // same pass.
                int Nx = 1;

                Single[] xx = new Single[Nx + 1];
                for (int k = 0; k <= Nx; k++)
                {
                    // Evenly spaced axial stations from 0 to altezzaCilindro; with Nx = 1, xx =
                    // {0, altezzaCilindro}.
                    xx[k] = ((Single)k / Nx) * altezzaCilindro;
                }

                // Every local corner goes through this matrix by Operations.MatrixPerVector3
                // before use, which lets the loops work in the drum's own frame.
                Matrix matrixChangeTheReferenceSystem = Operations.GetRotoTranslationMatrix(e1, e2, e3, origin);


                // Np+1 segments cover the span because j runs from 0 to Np inclusive. Example: 0°
                // to 360° with Np = 6 gives seven segments of about 51.4° (0.898 rad), and the
                // last one ends exactly at angleLast.
                _dtheta = (angleLast - angleFirst) / (Np + 1);
                Single contatoreSpessore;
                // Half the thickness goes outward and half inward from the mid-surface radii R1
                // and R2, so the wall is centred on them.
                contatoreSpessore = 1f / 2f;

                for (int i = 0; i < Nx; i++)
                {
                    // The angle restarts at angleFirst for each axial band.
                    _theta = angleFirst;
                    for (int j = 0; j <= Np; j++)
                    {
                        // Geometria + semi-disallineamento
                        Single espansoreRo1Ro3 = contatoreSpessore * GetThickness(ThicknessBottom, ThicknessMidle, ThicknessTop, altezzaCilindro, xx[i], ThicknessLaw);
                        // Thickness at the bottom (xx[i]) and top (xx[i+1]) of the band. Under the
                        // Linear law these differ, so the bottom and top rings get different
                        // radii.
                        Single espansoreRo2Ro4 = contatoreSpessore * GetThickness(ThicknessBottom, ThicknessMidle, ThicknessTop, altezzaCilindro, xx[i + 1], ThicknessLaw);

                        // Ro1/Ro2 are the outer Y and Z semi-axes at the bottom station and
                        // Ro3/Ro4 those at the top; Ri1 to Ri4 below are the inner ones. Example:
                        // R1 = 100 with thickness 10 gives Ro1 = 105 and Ri1 = 95.
                        Ro1 = R1 + espansoreRo1Ro3;
                        Ro2 = R2 + espansoreRo1Ro3;
                        Ro3 = R1 + espansoreRo2Ro4;
                        Ro4 = R2 + espansoreRo2Ro4;

                        Ri1 = R1 - espansoreRo1Ro3;
                        Ri2 = R2 - espansoreRo1Ro3;
                        Ri3 = R1 - espansoreRo2Ro4;
                        Ri4 = R2 - espansoreRo2Ro4;


                        //disegnamo i patch esterni
                        _punto1.X = xx[i];
                        // Corners go bottom-start, bottom-end, top-end, top-start. The angle is
                        // stepped to the segment end for the second and third corners, then
                        // stepped back before the fourth.
                        _punto1.Y = _y(Ro1, _theta);
                        _punto1.Z = _z(Ro2, _theta);
                        _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                        _theta = _theta + _dtheta;
                        _punto2.X = xx[i];
                        _punto2.Y = _y(Ro1, _theta);
                        _punto2.Z = _z(Ro2, _theta);
                        _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                        _punto3.X = xx[i + 1];
                        _punto3.Y = _y(Ro3, _theta);
                        _punto3.Z = _z(Ro4, _theta);
                        _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                        // Undoing the step leaves _theta at the segment start, which the
                        // inner-face block below relies on to build the same segment.
                        _theta = _theta - _dtheta;
                        _punto4.Y = _y(Ro3, _theta);
                        _punto4.Z = _z(Ro4, _theta);
                        _punto4.X = xx[i + 1];
                        _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);

                        // The outer face passes its corners in 1-2-3-4 order.
                        Patch.Draw(_punto1, _punto2, _punto3, _punto4, ColorBody, 1);

                        //disegnamo i patch interni
                        _punto1.X = xx[i];
                        // The inner face repeats the corner pattern on the Ri radii, starting from
                        // the _theta restored above.
                        _punto1.Y = _y(Ri1, _theta);
                        _punto1.Z = _z(Ri2, _theta);
                        _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                        _theta = _theta + _dtheta;
                        _punto2.X = xx[i];
                        _punto2.Y = _y(Ri1, _theta);
                        _punto2.Z = _z(Ri2, _theta);
                        _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                        _punto3.X = xx[i + 1];
                        _punto3.Y = _y(Ri3, _theta);
                        _punto3.Z = _z(Ri4, _theta);
                        _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                        _theta = _theta - _dtheta;
                        _punto4.X = xx[i + 1];
                        _punto4.Y = _y(Ri3, _theta);
                        _punto4.Z = _z(Ri4, _theta);
                        _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);
                        // The inner patch is handed over in reverse order, 4-3-2-1, so its corner
                        // winding is the reverse of the outer patch's.
                        Patch.Draw(_punto4, _punto3, _punto2, _punto1, ColorBody, 1);

                        // disegnamo le facce aperte
                        if (brd == true && j == 0)
                        {
                            // Closing face at the start angle of the first segment: inner and
                            // outer points at this angle, at both stations, joined into one radial
                            // quad and outlined with four border lines.
                            _punto1.X = xx[i];
                            _punto1.Y = _y(Ri1, _theta);
                            _punto1.Z = _z(Ri2, _theta);
                            _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                            _punto2.X = xx[i];
                            _punto2.Y = _y(Ro1, _theta);
                            _punto2.Z = _z(Ro2, _theta);
                            _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                            _punto3.X = xx[i + 1];
                            _punto3.Y = _y(Ro1, _theta);
                            _punto3.Z = _z(Ro2, _theta);
                            _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                            _punto4.X = xx[i + 1];
                            _punto4.Y = _y(Ri1, _theta);
                            _punto4.Z = _z(Ri2, _theta);
                            _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);

                            Patch.Draw(_punto1, _punto2, _punto3, _punto4, ColorBody, 1);

                            Polyline.Draw(_punto1, _punto2, ColorBorder, ThicknessBorder, false);
                            Polyline.Draw(_punto2, _punto3, ColorBorder, ThicknessBorder, false);
                            Polyline.Draw(_punto3, _punto4, ColorBorder, ThicknessBorder, false);
                            Polyline.Draw(_punto1, _punto4, ColorBorder, ThicknessBorder, false);
                        }
                        // The matching face at the far end is built only on the last segment.
                        if (brd == true && j == Np)
                        {
                            // One more _dtheta puts the angle at angleFirst + (Np+1)·_dtheta,
                            // which is angleLast. The step is undone at the end of the block so
                            // the common advance below stays correct.
                            _theta = _theta + _dtheta;
                            _punto1.X = xx[i];
                            _punto1.Y = _y(Ri1, _theta);
                            _punto1.Z = _z(Ri2, _theta);
                            _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                            _punto2.X = xx[i];
                            _punto2.Y = _y(Ro1, _theta);
                            _punto2.Z = _z(Ro2, _theta);
                            _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                            _punto3.X = xx[i + 1];
                            _punto3.Y = _y(Ro1, _theta);
                            _punto3.Z = _z(Ro2, _theta);
                            _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                            _punto4.X = xx[i + 1];
                            _punto4.Y = _y(Ri1, _theta);
                            _punto4.Z = _z(Ri2, _theta);
                            _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);

                            // Corners are passed in reverse order compared with the start face,
                            // giving the two end faces opposite windings.
                            Patch.Draw(_punto4, _punto3, _punto2, _punto1, ColorBody, 1);

                            Polyline.Draw(_punto1, _punto2, ColorBorder, ThicknessBorder, false);
                            Polyline.Draw(_punto2, _punto3, ColorBorder, ThicknessBorder, false);
                            Polyline.Draw(_punto3, _punto4, ColorBorder, ThicknessBorder, false);
                            Polyline.Draw(_punto1, _punto4, ColorBorder, ThicknessBorder, false);

                            _theta = _theta - _dtheta;
                        }

                        // Bottom ring: on the first band, an annular piece between outer and inner
                        // radii at xx[0] for this segment. It is skipped when the bottom outer
                        // radius is not positive.
                        if (i == 0 && Ro1 > 0)
                        {
                            _punto1.X = xx[i];
                            _punto1.Y = _y(Ro1, _theta);
                            _punto1.Z = _z(Ro2, _theta);
                            _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                            _theta = _theta + _dtheta;
                            _punto2.X = xx[i];
                            _punto2.Y = _y(Ro1, _theta);
                            _punto2.Z = _z(Ro2, _theta);
                            _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                            _punto3.X = xx[i];
                            _punto3.Y = _y(Ri1, _theta);
                            _punto3.Z = _z(Ri2, _theta);
                            _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                            _theta = _theta - _dtheta;
                            _punto4.X = xx[i];
                            _punto4.Y = _y(Ri1, _theta);
                            _punto4.Z = _z(Ri2, _theta);
                            _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);

                            Patch.Draw(_punto4, _punto3, _punto2, _punto1, ColorBody, 1);

                            // Only the two arc edges are outlined. Radial edges between
                            // neighbouring ring pieces get no line, so the ring shows as two
                            // continuous curves.
                            Polyline.Draw(_punto1, _punto2, ColorBorder, ThicknessBorder, false);
                            Polyline.Draw(_punto3, _punto4, ColorBorder, ThicknessBorder, false);
                        }

                        // Top ring: the same on the last band at xx[Nx], using the top radii Ro3
                        // and Ri3. With Nx = 1 it runs on the same pass as the bottom ring.
                        if (i == Nx - 1 && Ro3 > 0)
                        {
                            _punto1.X = xx[i + 1];
                            _punto1.Y = _y(Ro3, _theta);
                            _punto1.Z = _z(Ro4, _theta);
                            _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                            _theta = _theta + _dtheta;
                            _punto2.X = xx[i + 1];
                            _punto2.Y = _y(Ro3, _theta);
                            _punto2.Z = _z(Ro4, _theta);
                            _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                            _punto3.X = xx[i + 1];
                            _punto3.Y = _y(Ri3, _theta);
                            _punto3.Z = _z(Ri4, _theta);
                            _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                            _theta = _theta - _dtheta;
                            _punto4.X = xx[i + 1];
                            _punto4.Y = _y(Ri3, _theta);
                            _punto4.Z = _z(Ri4, _theta);
                            _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);

                            // The top ring's corners go in forward order while the bottom ring's
                            // go in reverse, giving the two rings opposite windings.
                            Patch.Draw(_punto1, _punto2, _punto3, _punto4, ColorBody, 1);

                            Polyline.Draw(_punto1, _punto2, ColorBorder, ThicknessBorder, false);
                            Polyline.Draw(_punto3, _punto4, ColorBorder, ThicknessBorder, false);
                        }

                        // Advance to the next segment. With the step-and-undo pairs above, _theta
                        // after j passes is angleFirst + j·_dtheta.
                        _theta = _theta + _dtheta;
                    }//next j
                }//next i


            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Draws an angular sector of the drum wall between directions Alfa1 and Alfa2 (degrees)
        /// and axial heights Zbottom and Ztop. Both cut faces are always closed and outlined.
        /// Unlike Draw, the limits are directions, turned into ellipse parameters by GetTeta, so on
        /// an elliptical drum the sector ends lie on those rays.
        /// </summary>
        public static void DrawOpening(ref GraphicsDevice dev, ref Camera Camera,
                                       Vector3 Centro1, Vector3 Centro2, Vector3 e1, Vector3 e2, Vector3 e3, Vector3 origin,
                                       Single R1, Single R2, ThicknessLawEnum ThicknessLaw, Single ThicknessBottom, Single ThicknessMidle, Single ThicknessTop, Single Alfa1, Single Alfa2, Single Zbottom, Single Ztop, Color ColorBody, Single AlphaBody, Color ColorBorder, Single ThicknessBorder, int Np = 6, int Nv = 6)
        {
            // As in Draw, AlphaBody scales all four channels of the body colour.
            ColorBody = ColorBody * AlphaBody;
            try
            {
                // Degrees to radians first, then through GetTeta with the radii swapped as (R2,
                // R1) to match y = R1 cos, z = R2 sin. Example: Alfa1 = 90 gives π/2, and GetTeta
                // returns π/2 for any radii.
                Alfa1 = Alfa1 / 180 * (Single)Math.PI;
                Alfa2 = Alfa2 / 180 * (Single)Math.PI;
                Single angleFirst = GetTeta(R2, R1, Alfa1);
                Single angleLast = GetTeta(R2, R1, Alfa2);
                // The full drum height is still the h for GetThickness, so thickness at Zbottom
                // and Ztop is read from the drum's law. Example: Linear, base 10, top 4, height
                // 200, Zbottom 50, Ztop 150 gives 8.5 and 5.5.
                Single altezzaCilindro = (Centro2 - Centro1).Length();


                Single Ro1, Ro2, Ro3, Ro4, Ri1, Ri2, Ri3, Ri4;
                int Nx = 1;

                Single[] xx = new Single[Nx + 1];
                for (int k = 0; k <= Nx; k++)
                {
                    // Stations run from Zbottom to Ztop; with Nx = 1, xx = {Zbottom, Ztop}.
                    xx[k] = Zbottom + ((Single)k / Nx) * (Ztop - Zbottom);
                }

                Matrix matrixChangeTheReferenceSystem = Operations.GetRotoTranslationMatrix(e1, e2, e3, origin);


                // Same Np+1 split as Draw, applied to the parameter span from GetTeta. If Alfa2 is
                // below Alfa1 the step is negative and the sector is swept backwards.
                _dtheta = (angleLast - angleFirst) / (Np + 1);
                Single contatoreSpessoreEsterno;
                Single contatoreSpessoreInterno;
                // These factors sit just above the 0.5 used by Draw, putting this sector's
                // surfaces slightly outside the drum's own. For thickness 10 the outer face sits
                // 5.2 out instead of 5, and the inner 5.7 in instead of 5.
                contatoreSpessoreEsterno = 0.52f;
                contatoreSpessoreInterno = 0.57f;
                for (int i = 0; i < Nx; i++)
                {
                    _theta = angleFirst;
                    for (int j = 0; j <= Np; j++)
                    {
                        // Geometria + semi-disallineamento
                        Single espansore1 = GetThickness(ThicknessBottom, ThicknessMidle, ThicknessTop, altezzaCilindro, xx[i], ThicknessLaw);
                        Single espansore2 = GetThickness(ThicknessBottom, ThicknessMidle, ThicknessTop, altezzaCilindro, xx[i + 1], ThicknessLaw);

                        // Outer radii take the outer factor and inner radii the inner one, so this
                        // wall is not centred on R1 and R2.
                        Ro1 = R1 + espansore1 * contatoreSpessoreEsterno;
                        Ro2 = R2 + espansore1 * contatoreSpessoreEsterno;
                        Ro3 = R1 + espansore2 * contatoreSpessoreEsterno;
                        Ro4 = R2 + espansore2 * contatoreSpessoreEsterno;

                        Ri1 = R1 - espansore1 * contatoreSpessoreInterno;
                        Ri2 = R2 - espansore1 * contatoreSpessoreInterno;
                        Ri3 = R1 - espansore2 * contatoreSpessoreInterno;
                        Ri4 = R2 - espansore2 * contatoreSpessoreInterno;


                        //disegnamo i patch esterni
                        _punto1.X = xx[i];
                        // Outer face of the segment, with the same corner order and _theta
                        // step-and-undo as in Draw.
                        _punto1.Y = _y(Ro1, _theta);
                        _punto1.Z = _z(Ro2, _theta);
                        _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                        _theta = _theta + _dtheta;
                        _punto2.X = xx[i];
                        _punto2.Y = _y(Ro1, _theta);
                        _punto2.Z = _z(Ro2, _theta);
                        _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                        _punto3.X = xx[i + 1];
                        _punto3.Y = _y(Ro3, _theta);
                        _punto3.Z = _z(Ro4, _theta);
                        _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                        _theta = _theta - _dtheta;
                        _punto4.Y = _y(Ro3, _theta);
                        _punto4.Z = _z(Ro4, _theta);
                        _punto4.X = xx[i + 1];
                        _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);

                        Patch.Draw(_punto1, _punto2, _punto3, _punto4, ColorBody, 1);


                        //disegnamo i patch interni
                        _punto1.X = xx[i];
                        _punto1.Y = _y(Ri1, _theta);
                        _punto1.Z = _z(Ri2, _theta);
                        _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                        _theta = _theta + _dtheta;
                        _punto2.X = xx[i];
                        _punto2.Y = _y(Ri1, _theta);
                        _punto2.Z = _z(Ri2, _theta);
                        _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                        _punto3.X = xx[i + 1];
                        _punto3.Y = _y(Ri3, _theta);
                        _punto3.Z = _z(Ri4, _theta);
                        _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                        _theta = _theta - _dtheta;
                        _punto4.X = xx[i + 1];
                        _punto4.Y = _y(Ri3, _theta);
                        _punto4.Z = _z(Ri4, _theta);
                        _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);
                        // Inner face in reversed corner order, as in Draw.
                        Patch.Draw(_punto4, _punto3, _punto2, _punto1, ColorBody, 1);

                        #region disegnamo le bordature superiori
                        // Rings along the Zbottom and Ztop edges of the sector, drawn for every
                        // segment with only their arcs outlined.
                        if (i == 0 && Ro1 > 0)
                        {
                            _punto1.X = xx[i];
                            _punto1.Y = _y(Ro1, _theta);
                            _punto1.Z = _z(Ro2, _theta);
                            _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                            _theta = _theta + _dtheta;
                            _punto2.X = xx[i];
                            _punto2.Y = _y(Ro1, _theta);
                            _punto2.Z = _z(Ro2, _theta);
                            _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                            _punto3.X = xx[i];
                            _punto3.Y = _y(Ri1, _theta);
                            _punto3.Z = _z(Ri2, _theta);
                            _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                            _theta = _theta - _dtheta;
                            _punto4.X = xx[i];
                            _punto4.Y = _y(Ri1, _theta);
                            _punto4.Z = _z(Ri2, _theta);
                            _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);

                            Patch.Draw(_punto4, _punto3, _punto2, _punto1, ColorBody, 1);

                            Polyline.Draw(_punto1, _punto2, ColorBorder, ThicknessBorder, false);
                            Polyline.Draw(_punto3, _punto4, ColorBorder, ThicknessBorder, false);
                        }

                        if (i == Nx - 1 && Ro3 > 0)
                        {
                            _punto1.X = xx[i + 1];
                            _punto1.Y = _y(Ro3, _theta);
                            _punto1.Z = _z(Ro4, _theta);
                            _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                            _theta = _theta + _dtheta;
                            _punto2.X = xx[i + 1];
                            _punto2.Y = _y(Ro3, _theta);
                            _punto2.Z = _z(Ro4, _theta);
                            _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                            _punto3.X = xx[i + 1];
                            _punto3.Y = _y(Ri3, _theta);
                            _punto3.Z = _z(Ri4, _theta);
                            _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                            _theta = _theta - _dtheta;
                            _punto4.X = xx[i + 1];
                            _punto4.Y = _y(Ri3, _theta);
                            _punto4.Z = _z(Ri4, _theta);
                            _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);

                            Patch.Draw(_punto1, _punto2, _punto3, _punto4, ColorBody, 1);

                            Polyline.Draw(_punto1, _punto2, ColorBorder, ThicknessBorder, false);
                            Polyline.Draw(_punto3, _punto4, ColorBorder, ThicknessBorder, false);
                        }
                        #endregion



                        // disegnamo le facce aperte
                        if (j == 0)
                        {
                            // Cut face at the first segment's start angle, drawn on every call. It
                            // uses the top radii Ro3 and Ri3 at the top station, so it follows a
                            // thickness that varies with height.
                            _punto1.X = xx[i];
                            _punto1.Y = _y(Ri1, _theta);
                            _punto1.Z = _z(Ri2, _theta);
                            _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                            _punto2.X = xx[i];
                            _punto2.Y = _y(Ro1, _theta);
                            _punto2.Z = _z(Ro2, _theta);
                            _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                            _punto3.X = xx[i + 1];
                            _punto3.Y = _y(Ro3, _theta);
                            _punto3.Z = _z(Ro4, _theta);
                            _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                            _punto4.Y = _y(Ri3, _theta);
                            _punto4.Z = _z(Ri4, _theta);
                            _punto4.X = xx[i + 1];
                            _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);

                            Patch.Draw(_punto1, _punto2, _punto3, _punto4, ColorBody, 1);

                            // The two axial edges are always outlined. Bottom and top edges are
                            // outlined only on the first and last band; with Nx = 1 all four are
                            // drawn.
                            Polyline.Draw(_punto1, _punto4, ColorBorder, ThicknessBorder, false);
                            Polyline.Draw(_punto2, _punto3, ColorBorder, ThicknessBorder, false);
                            if (i == 0) Polyline.Draw(_punto1, _punto2, ColorBorder, ThicknessBorder, false);
                            if (i == Nx - 1) Polyline.Draw(_punto3, _punto4, ColorBorder, ThicknessBorder, false);

                        }
                        // Far cut face: _theta moves to angleLast for this face and back
                        // afterwards. Its corners start from the outer radius rather than the
                        // inner one, reversing its winding against the start face.
                        if (j == Np)
                        {
                            _theta = _theta + _dtheta;
                            _punto1.X = xx[i];
                            _punto1.Y = _y(Ro1, _theta);
                            _punto1.Z = _z(Ro2, _theta);
                            _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                            _punto2.X = xx[i];
                            _punto2.Y = _y(Ri1, _theta);
                            _punto2.Z = _z(Ri2, _theta);
                            _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                            _punto3.X = xx[i + 1];
                            _punto3.Y = _y(Ri3, _theta);
                            _punto3.Z = _z(Ri4, _theta);
                            _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                            _punto4.Y = _y(Ro3, _theta);
                            _punto4.Z = _z(Ro4, _theta);
                            _punto4.X = xx[i + 1];
                            _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);

                            Patch.Draw(_punto1, _punto2, _punto3, _punto4, ColorBody, 1);

                            Polyline.Draw(_punto1, _punto4, ColorBorder, ThicknessBorder, false);
                            Polyline.Draw(_punto2, _punto3, ColorBorder, ThicknessBorder, false);
                            if (i == 0) Polyline.Draw(_punto1, _punto2, ColorBorder, ThicknessBorder, false);
                            if (i == Nx - 1) Polyline.Draw(_punto3, _punto4, ColorBorder, ThicknessBorder, false);

                            _theta = _theta - _dtheta;
                        }

                        // Advance to the next segment; after the last pass _theta equals
                        // angleLast.
                        _theta = _theta + _dtheta;
                    }//next j
                }//next i


            }
            catch (Exception)
            {
            }

        }

        #endregion

        #region selections

        /// <summary>
        /// Tests whether the opening sector touches a screen-space selection window. Each outer and
        /// inner patch is projected corner by corner with camera.Project2, and the four 2D points
        /// go with _finestraSelezione and IntersectMode to Operations.IntersectionTestForGUI. The
        /// first positive answer returns true; ring pieces and cut faces are not tested.
        /// </summary>
        public static bool RectangularSelectionOpening(Camera camera, List<Vector2> _finestraSelezione, bool IntersectMode, Vector3 Centro1, Vector3 Centro2, Vector3 e1, Vector3 e2, Vector3 e3, Vector3 origin,
            Single R1, Single R2, ThicknessLawEnum ThicknessLaw, Single ThicknessBottom, Single ThicknessMidle, Single ThicknessTop, Single Alfa1, Single Alfa2, Single Zbottom, Single Ztop, int Np = 6, int Nv = 6)
        {
            // Any exception is swallowed and the method falls through to return false, as if
            // nothing were selected.
            try
            {
                Alfa1 = Alfa1 / 180 * (Single)Math.PI;
                Alfa2 = Alfa2 / 180 * (Single)Math.PI;
                Single angleFirst = GetTeta(R2, R1, Alfa1);
                Single angleLast = GetTeta(R2, R1, Alfa2);
                Single altezzaCilindro = (Centro2 - Centro1).Length();


                Single Ro1, Ro2, Ro3, Ro4, Ri1, Ri2, Ri3, Ri4;
                int Nx = 1;

                Single[] xx = new Single[Nx + 1];
                for (int k = 0; k <= Nx; k++)
                {
                    xx[k] = Zbottom + ((Single)k / Nx) * (Ztop - Zbottom);
                }

                Matrix matrixChangeTheReferenceSystem = Operations.GetRotoTranslationMatrix(e1, e2, e3, origin);


                _dtheta = (angleLast - angleFirst) / (Np + 1);
                Single contatoreSpessoreEsterno;
                Single contatoreSpessoreInterno;
                // Factors of 0.6 on both sides make the tested shell a little thicker than the
                // drawn one, which uses 0.52 out and 0.57 in. For thickness 10 it reaches 6 out
                // and 6 in.
                contatoreSpessoreEsterno = 0.6f;
                contatoreSpessoreInterno = 0.6f;


                // One reusable list of projected corners. It must hold exactly the current patch's
                // four points when tested, hence the Clear after each test.
                List<Vector2> SuDisplay = new List<Vector2>();

                for (int i = 0; i < Nx; i++)
                {
                    _theta = angleFirst;
                    for (int j = 0; j <= Np; j++)
                    {
                        // Geometria + semi-disallineamento
                        Single espansore1 = GetThickness(ThicknessBottom, ThicknessMidle, ThicknessTop, altezzaCilindro, xx[i], ThicknessLaw);
                        Single espansore2 = GetThickness(ThicknessBottom, ThicknessMidle, ThicknessTop, altezzaCilindro, xx[i + 1], ThicknessLaw);

                        Ro1 = R1 + espansore1 * contatoreSpessoreEsterno;
                        Ro2 = R2 + espansore1 * contatoreSpessoreEsterno;
                        Ro3 = R1 + espansore2 * contatoreSpessoreEsterno;
                        Ro4 = R2 + espansore2 * contatoreSpessoreEsterno;

                        Ri1 = R1 - espansore1 * contatoreSpessoreInterno;
                        Ri2 = R2 - espansore1 * contatoreSpessoreInterno;
                        Ri3 = R1 - espansore2 * contatoreSpessoreInterno;
                        Ri4 = R2 - espansore2 * contatoreSpessoreInterno;


                        //disegnamo i patch esterni
                        _punto1.X = xx[i];
                        _punto1.Y = _y(Ro1, _theta);
                        _punto1.Z = _z(Ro2, _theta);
                        _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                        // Each corner is projected as soon as it is placed, because _punto1 to
                        // _punto4 are overwritten for the next patch.
                        SuDisplay.Add(camera.Project2(_punto1));
                        _theta = _theta + _dtheta;
                        _punto2.X = xx[i];
                        _punto2.Y = _y(Ro1, _theta);
                        _punto2.Z = _z(Ro2, _theta);
                        _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                        SuDisplay.Add(camera.Project2(_punto2));
                        _punto3.X = xx[i + 1];
                        _punto3.Y = _y(Ro3, _theta);
                        _punto3.Z = _z(Ro4, _theta);
                        _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                        SuDisplay.Add(camera.Project2(_punto3));
                        _theta = _theta - _dtheta;
                        _punto4.Y = _y(Ro3, _theta);
                        _punto4.Z = _z(Ro4, _theta);
                        _punto4.X = xx[i + 1];
                        _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);
                        SuDisplay.Add(camera.Project2(_punto4));

                        // Early return: once one patch passes, no later patch is projected or
                        // tested.
                        if (Operations.IntersectionTestForGUI(IntersectMode, _finestraSelezione, SuDisplay)) return true;
                        SuDisplay.Clear();


                        //disegnamo i patch interni
                        _punto1.X = xx[i];
                        _punto1.Y = _y(Ri1, _theta);
                        _punto1.Z = _z(Ri2, _theta);
                        _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                        SuDisplay.Add(camera.Project2(_punto1));
                        _theta = _theta + _dtheta;
                        _punto2.X = xx[i];
                        _punto2.Y = _y(Ri1, _theta);
                        _punto2.Z = _z(Ri2, _theta);
                        _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                        SuDisplay.Add(camera.Project2(_punto2));
                        _punto3.X = xx[i + 1];
                        _punto3.Y = _y(Ri3, _theta);
                        _punto3.Z = _z(Ri4, _theta);
                        _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                        SuDisplay.Add(camera.Project2(_punto3));
                        _theta = _theta - _dtheta;
                        _punto4.X = xx[i + 1];
                        _punto4.Y = _y(Ri3, _theta);
                        _punto4.Z = _z(Ri4, _theta);
                        _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);
                        SuDisplay.Add(camera.Project2(_punto4));

                        // Same test for the inner face; here its corners are gathered in 1-2-3-4
                        // order, not in the reversed order used for drawing.
                        if (Operations.IntersectionTestForGUI(IntersectMode, _finestraSelezione, SuDisplay)) return true;
                        SuDisplay.Clear();



                        // The steps match DrawOpening, so the tested patches line up with the
                        // drawn ones.
                        _theta = _theta + _dtheta;
                    }//next j
                }//next i
                SuDisplay = null;

            }
            catch (Exception)
            {
            }

            // Reached when no patch passed or an exception cut the loop short.
            return false;
        }


        /// <summary>
        /// Function for intersaction Ray mouse with object shape,with opening
        /// </summary>
        /// <param name="ray"></param>
        /// <param name="Centro1"></param>
        /// <param name="Centro2"></param>
        /// <param name="e1"></param>
        /// <param name="e2"></param>
        /// <param name="e3"></param>
        /// <param name="origin"></param>
        /// <param name="R1"></param>
        /// <param name="R2"></param>
        /// <param name="ThicknessLaw"></param>
        /// <param name="ThicknessBottom"></param>
        /// <param name="ThicknessMidle"></param>
        /// <param name="ThicknessTop"></param>
        /// <param name="Alfa1"></param>
        /// <param name="Alfa2"></param>
        /// <param name="Zbottom"></param>
        /// <param name="Ztop"></param>
        /// <param name="Distance"></param>
        /// <param name="Np"></param>
        /// <param name="Nv"></param>
        /// <returns></returns>
        public static bool RayIntersectOpening(Ray ray, Vector3 Centro1, Vector3 Centro2, Vector3 e1, Vector3 e2, Vector3 e3, Vector3 origin,
                           Single R1, Single R2, ThicknessLawEnum ThicknessLaw, Single ThicknessBottom, Single ThicknessMidle, Single ThicknessTop, Single Alfa1, Single Alfa2, Single Zbottom, Single Ztop, ref Single? Distance, int Np = 6, int Nv = 6)
        {
            // Every outer and inner patch of the sector is tested with
            // PickingEngine.RayIntersectsPatch, passing Distance by reference, with no early
            // return. The answer is whether Distance is non-null once the loop ends or an
            // exception stops it. The same 0.6 factors as the rectangle selection are used.
            try
            {
                Alfa1 = Alfa1 / 180 * (Single)Math.PI;
                Alfa2 = Alfa2 / 180 * (Single)Math.PI;
                Single angleFirst = GetTeta(R2, R1, Alfa1);
                Single angleLast = GetTeta(R2, R1, Alfa2);
                Single altezzaCilindro = (Centro2 - Centro1).Length();


                Single Ro1, Ro2, Ro3, Ro4, Ri1, Ri2, Ri3, Ri4;
                int Nx = 1;

                Single[] xx = new Single[Nx + 1];
                for (int k = 0; k <= Nx; k++)
                {
                    xx[k] = Zbottom + ((Single)k / Nx) * (Ztop - Zbottom);
                }

                Matrix matrixChangeTheReferenceSystem = Operations.GetRotoTranslationMatrix(e1, e2, e3, origin);


                _dtheta = (angleLast - angleFirst) / (Np + 1);
                Single contatoreSpessoreEsterno;
                Single contatoreSpessoreInterno;
                contatoreSpessoreEsterno = 0.6f;
                contatoreSpessoreInterno = 0.6f;

                for (int i = 0; i < Nx; i++)
                {
                    _theta = angleFirst;
                    for (int j = 0; j <= Np; j++)
                    {
                        // Geometria + semi-disallineamento
                        Single espansore1 = GetThickness(ThicknessBottom, ThicknessMidle, ThicknessTop, altezzaCilindro, xx[i], ThicknessLaw);
                        Single espansore2 = GetThickness(ThicknessBottom, ThicknessMidle, ThicknessTop, altezzaCilindro, xx[i + 1], ThicknessLaw);

                        Ro1 = R1 + espansore1 * contatoreSpessoreEsterno;
                        Ro2 = R2 + espansore1 * contatoreSpessoreEsterno;
                        Ro3 = R1 + espansore2 * contatoreSpessoreEsterno;
                        Ro4 = R2 + espansore2 * contatoreSpessoreEsterno;

                        Ri1 = R1 - espansore1 * contatoreSpessoreInterno;
                        Ri2 = R2 - espansore1 * contatoreSpessoreInterno;
                        Ri3 = R1 - espansore2 * contatoreSpessoreInterno;
                        Ri4 = R2 - espansore2 * contatoreSpessoreInterno;


                        //disegnamo i patch esterni
                        _punto1.X = xx[i];
                        _punto1.Y = _y(Ro1, _theta);
                        _punto1.Z = _z(Ro2, _theta);
                        _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                        _theta = _theta + _dtheta;
                        _punto2.X = xx[i];
                        _punto2.Y = _y(Ro1, _theta);
                        _punto2.Z = _z(Ro2, _theta);
                        _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                        _punto3.X = xx[i + 1];
                        _punto3.Y = _y(Ro3, _theta);
                        _punto3.Z = _z(Ro4, _theta);
                        _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                        _theta = _theta - _dtheta;
                        _punto4.Y = _y(Ro3, _theta);
                        _punto4.Z = _z(Ro4, _theta);
                        _punto4.X = xx[i + 1];
                        _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);
                        // The return value of RayIntersectsPatch is ignored here; only what it
                        // leaves in Distance counts.
                        PickingEngine.RayIntersectsPatch(ref ray, ref _punto1, ref _punto2, ref _punto3, ref _punto4, ref Distance);

                        //disegnamo i patch interni
                        _punto1.X = xx[i];
                        _punto1.Y = _y(Ri1, _theta);
                        _punto1.Z = _z(Ri2, _theta);
                        _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                        _theta = _theta + _dtheta;
                        _punto2.X = xx[i];
                        _punto2.Y = _y(Ri1, _theta);
                        _punto2.Z = _z(Ri2, _theta);
                        _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                        _punto3.X = xx[i + 1];
                        _punto3.Y = _y(Ri3, _theta);
                        _punto3.Z = _z(Ri4, _theta);
                        _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                        _theta = _theta - _dtheta;
                        _punto4.X = xx[i + 1];
                        _punto4.Y = _y(Ri3, _theta);
                        _punto4.Z = _z(Ri4, _theta);
                        _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);
                        PickingEngine.RayIntersectsPatch(ref ray, ref _punto1, ref _punto2, ref _punto3, ref _punto4, ref Distance);


                        _theta = _theta + _dtheta;
                    }//next j
                }//next i


            }
            catch (Exception)
            {
            }

            // Distance is the caller's variable passed by reference, so whatever it holds after
            // the last call decides the result.
            return Distance != null;
        }
        /// <summary>
        /// Function for intersaction Ray mouse with object shape
        /// </summary>
        /// <param name="ray"></param>
        /// <param name="Centro1"></param>
        /// <param name="Centro2"></param>
        /// <param name="e1"></param>
        /// <param name="e2"></param>
        /// <param name="e3"></param>
        /// <param name="origin"></param>
        /// <param name="R1"></param>
        /// <param name="R2"></param>
        /// <param name="angleFirst"></param>
        /// <param name="angleLast"></param>
        /// <param name="ThicknessLaw"></param>
        /// <param name="ThicknessBottom"></param>
        /// <param name="ThicknessMidle"></param>
        /// <param name="ThicknessTop"></param>
        /// <param name="Distance"></param>
        /// <param name="Np"></param>
        /// <param name="Nv"></param>
        /// <returns></returns>
        public static bool RayIntersect(Ray ray, Vector3 Centro1, Vector3 Centro2, Vector3 e1, Vector3 e2, Vector3 e3, Vector3 origin,
                                        Single R1, Single R2, Single angleFirst, Single angleLast, ThicknessLawEnum ThicknessLaw, Single ThicknessBottom, Single ThicknessMidle, Single ThicknessTop, ref Single? Distance, int Np = 6, int Nv = 6)
        {
            // Tests the full drum with the geometry of Draw: the same 0.5 split, with stations at
            // 0 and the height. It stops at the first patch PickingEngine.RayIntersectsPatch
            // reports as hit, testing per segment the outer, inner, bottom ring and top ring
            // patches in turn. Cut faces are not tested, and an exception returns false.
            try
            {

                // Degrees to radians, as in Draw; no open-end flag is needed since cut faces are
                // not tested.
                angleFirst = angleFirst / 180 * (Single)Math.PI;
                angleLast = angleLast / 180 * (Single)Math.PI;
                Single altezzaCilindro = (Centro2 - Centro1).Length();


                Single Ro1, Ro2, Ro3, Ro4, Ri1, Ri2, Ri3, Ri4;
                int Nx = 1;

                Single[] xx = new Single[Nx + 1];
                for (int k = 0; k <= Nx; k++)
                {
                    xx[k] = ((Single)k / Nx) * altezzaCilindro;
                }

                Matrix matrixChangeTheReferenceSystem = Operations.GetRotoTranslationMatrix(e1, e2, e3, origin);


                _dtheta = (angleLast - angleFirst) / (Np + 1);
                Single contatoreSpessore;
                // The same half-and-half split as Draw, so the picked shell matches the drawn one.
                contatoreSpessore = 1f / 2f;

                for (int i = 0; i < Nx; i++)
                {
                    _theta = angleFirst;
                    for (int j = 0; j <= Np; j++)
                    {
                        // Geometria + semi-disallineamento
                        Single espansoreRo1Ro3 = contatoreSpessore * GetThickness(ThicknessBottom, ThicknessMidle, ThicknessTop, altezzaCilindro, xx[i], ThicknessLaw);
                        Single espansoreRo2Ro4 = contatoreSpessore * GetThickness(ThicknessBottom, ThicknessMidle, ThicknessTop, altezzaCilindro, xx[i + 1], ThicknessLaw);

                        Ro1 = R1 + espansoreRo1Ro3;
                        Ro2 = R2 + espansoreRo1Ro3;
                        Ro3 = R1 + espansoreRo2Ro4;
                        Ro4 = R2 + espansoreRo2Ro4;

                        Ri1 = R1 - espansoreRo1Ro3;
                        Ri2 = R2 - espansoreRo1Ro3;
                        Ri3 = R1 - espansoreRo2Ro4;
                        Ri4 = R2 - espansoreRo2Ro4;


                        //disegnamo i patch esterni
                        _punto1.X = xx[i];
                        _punto1.Y = _y(Ro1, _theta);
                        _punto1.Z = _z(Ro2, _theta);
                        _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                        _theta = _theta + _dtheta;
                        _punto2.X = xx[i];
                        _punto2.Y = _y(Ro1, _theta);
                        _punto2.Z = _z(Ro2, _theta);
                        _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                        _punto3.X = xx[i + 1];
                        _punto3.Y = _y(Ro3, _theta);
                        _punto3.Z = _z(Ro4, _theta);
                        _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                        _theta = _theta - _dtheta;
                        _punto4.Y = _y(Ro3, _theta);
                        _punto4.Z = _z(Ro4, _theta);
                        _punto4.X = xx[i + 1];
                        _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);
                        // First hit wins: Distance keeps what this call left, and later patches
                        // are not tested, whatever their distance.
                        if (PickingEngine.RayIntersectsPatch(ref ray, ref _punto1, ref _punto2, ref _punto3, ref _punto4, ref Distance)) return true;

                        //disegnamo i patch interni
                        _punto1.X = xx[i];
                        _punto1.Y = _y(Ri1, _theta);
                        _punto1.Z = _z(Ri2, _theta);
                        _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                        _theta = _theta + _dtheta;
                        _punto2.X = xx[i];
                        _punto2.Y = _y(Ri1, _theta);
                        _punto2.Z = _z(Ri2, _theta);
                        _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                        _punto3.X = xx[i + 1];
                        _punto3.Y = _y(Ri3, _theta);
                        _punto3.Z = _z(Ri4, _theta);
                        _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                        _theta = _theta - _dtheta;
                        _punto4.X = xx[i + 1];
                        _punto4.Y = _y(Ri3, _theta);
                        _punto4.Z = _z(Ri4, _theta);
                        _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);
                        if (PickingEngine.RayIntersectsPatch(ref ray, ref _punto1, ref _punto2, ref _punto3, ref _punto4, ref Distance)) return true;


                        // Bottom ring piece, tested under the same conditions as in Draw: first
                        // band and a positive outer radius.
                        if (i == 0 && Ro1 > 0)
                        {
                            _punto1.X = xx[i];
                            _punto1.Y = _y(Ro1, _theta);
                            _punto1.Z = _z(Ro2, _theta);
                            _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                            _theta = _theta + _dtheta;
                            _punto2.X = xx[i];
                            _punto2.Y = _y(Ro1, _theta);
                            _punto2.Z = _z(Ro2, _theta);
                            _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                            _punto3.X = xx[i];
                            _punto3.Y = _y(Ri1, _theta);
                            _punto3.Z = _z(Ri2, _theta);
                            _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                            _theta = _theta - _dtheta;
                            _punto4.X = xx[i];
                            _punto4.Y = _y(Ri1, _theta);
                            _punto4.Z = _z(Ri2, _theta);
                            _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);

                            if (PickingEngine.RayIntersectsPatch(ref ray, ref _punto1, ref _punto2, ref _punto3, ref _punto4, ref Distance)) return true;
                        }

                        // Top ring piece at the last station, using the top radii.
                        if (i == Nx - 1 && Ro3 > 0)
                        {
                            _punto1.X = xx[i + 1];
                            _punto1.Y = _y(Ro3, _theta);
                            _punto1.Z = _z(Ro4, _theta);
                            _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                            _theta = _theta + _dtheta;
                            _punto2.X = xx[i + 1];
                            _punto2.Y = _y(Ro3, _theta);
                            _punto2.Z = _z(Ro4, _theta);
                            _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                            _punto3.X = xx[i + 1];
                            _punto3.Y = _y(Ri3, _theta);
                            _punto3.Z = _z(Ri4, _theta);
                            _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                            _theta = _theta - _dtheta;
                            _punto4.X = xx[i + 1];
                            _punto4.Y = _y(Ri3, _theta);
                            _punto4.Z = _z(Ri4, _theta);
                            _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);

                            if (PickingEngine.RayIntersectsPatch(ref ray, ref _punto1, ref _punto2, ref _punto3, ref _punto4, ref Distance)) return true;
                        }


                        // The step-and-undo pairs above leave _theta at the segment start, so this
                        // advance keeps the sweep in step with Draw.
                        _theta = _theta + _dtheta;
                    }//next j
                }//next i


            }
            catch (Exception)
            {
            }

            // Reached when no patch was hit or an exception ended the loop.
            return false;
        }

        #endregion

        /// <summary>
        /// Get bounding sphere for selection opening in drum
        /// </summary>
        /// <param name="Centro1"></param>
        /// <param name="Centro2"></param>
        /// <param name="e1"></param>
        /// <param name="e2"></param>
        /// <param name="e3"></param>
        /// <param name="origin"></param>
        /// <param name="R1"></param>
        /// <param name="R2"></param>
        /// <param name="ThicknessLaw"></param>
        /// <param name="ThicknessBottom"></param>
        /// <param name="ThicknessMidle"></param>
        /// <param name="ThicknessTop"></param>
        /// <param name="Alfa1"></param>
        /// <param name="Alfa2"></param>
        /// <param name="Zbottom"></param>
        /// <param name="Ztop"></param>
        /// <returns></returns>
        public static BoundingSphere GetBoundingSphereForSelectionOpeningInDrum(Vector3 Centro1, Vector3 Centro2, Vector3 e1, Vector3 e2, Vector3 e3, Vector3 origin,
                                                                                Single R1, Single R2, ThicknessLawEnum ThicknessLaw, Single ThicknessBottom, Single ThicknessMidle, Single ThicknessTop, Single Alfa1, Single Alfa2, Single Zbottom, Single Ztop)
        {
            // A default BoundingSphere has its centre at the origin and radius 0. That is what
            // comes back if the first steps throw.
            BoundingSphere boundingSphere = new BoundingSphere();
            try
            {
                // Same conversion through GetTeta as DrawOpening, so the sphere follows the drawn
                // sector's ends.
                Alfa1 = Alfa1 / 180 * (Single)Math.PI;
                Alfa2 = Alfa2 / 180 * (Single)Math.PI;
                Single angleFirst = GetTeta(R2, R1, Alfa1);
                Single angleLast = GetTeta(R2, R1, Alfa2);
                Single altezzaCilindro = (Centro2 - Centro1).Length();


                Single Ro1, Ro2, Ro3, Ro4, Ri1, Ri2, Ri3, Ri4;
                int Nx = 1;

                Single[] xx = new Single[Nx + 1];
                for (int k = 0; k <= Nx; k++)
                {
                    // Stations at Zbottom and Ztop, as in the opening methods.
                    xx[k] = Zbottom + ((Single)k / Nx) * (Ztop - Zbottom);
                }

                Matrix matrixChangeTheReferenceSystem = Operations.GetRotoTranslationMatrix(e1, e2, e3, origin);


                // No split here: _dtheta is the whole span, so each four-corner set below runs
                // from angleFirst straight to angleLast as one chord.
                _dtheta = (angleLast - angleFirst);

                Single contatoreSpessoreEsterno;
                Single contatoreSpessoreInterno;

                // The same 0.52 and 0.57 factors as DrawOpening.
                contatoreSpessoreEsterno = 0.52f;
                contatoreSpessoreInterno = 0.57f;
                // i is fixed at 0, the only band when Nx = 1.
                int i = 0;
                _theta = angleFirst;

                // Thickness at both stations, read against the full drum height as in DrawOpening.
                Single espansore1 = GetThickness(ThicknessBottom, ThicknessMidle, ThicknessTop, altezzaCilindro, xx[i], ThicknessLaw);
                Single espansore2 = GetThickness(ThicknessBottom, ThicknessMidle, ThicknessTop, altezzaCilindro, xx[i + 1], ThicknessLaw);

                Ro1 = R1 + espansore1 * contatoreSpessoreEsterno;
                Ro2 = R2 + espansore1 * contatoreSpessoreEsterno;
                Ro3 = R1 + espansore2 * contatoreSpessoreEsterno;
                Ro4 = R2 + espansore2 * contatoreSpessoreEsterno;

                Ri1 = R1 - espansore1 * contatoreSpessoreInterno;
                Ri2 = R2 - espansore1 * contatoreSpessoreInterno;
                Ri3 = R1 - espansore2 * contatoreSpessoreInterno;
                Ri4 = R2 - espansore2 * contatoreSpessoreInterno;


                //disegnamo i patch esterni
                _punto1.X = xx[i];
                _punto1.Y = _y(Ro1, _theta);
                _punto1.Z = _z(Ro2, _theta);
                _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                _theta = _theta + _dtheta;
                _punto2.X = xx[i];
                _punto2.Y = _y(Ro1, _theta);
                _punto2.Z = _z(Ro2, _theta);
                _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                _punto3.X = xx[i + 1];
                _punto3.Y = _y(Ro3, _theta);
                _punto3.Z = _z(Ro4, _theta);
                _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                _theta = _theta - _dtheta;
                _punto4.Y = _y(Ro3, _theta);
                _punto4.Z = _z(Ro4, _theta);
                _punto4.X = xx[i + 1];
                _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);

                // The centre is built as a running sum of eight corners: the four outer ones here
                // and the four inner ones below, divided by 8 afterwards.
                boundingSphere.Center = _punto1;
                boundingSphere.Center += _punto2;
                boundingSphere.Center += _punto3;
                boundingSphere.Center += _punto4;

                // The outer bottom corner at angleFirst must be saved now, before the inner patch
                // overwrites _punto1.
                Vector3 _puntoA = _punto1;
                //disegnamo i patch interni
                _punto1.X = xx[i];
                _punto1.Y = _y(Ri1, _theta);
                _punto1.Z = _z(Ri2, _theta);
                _punto1 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto1);
                _theta = _theta + _dtheta;
                _punto2.X = xx[i];
                _punto2.Y = _y(Ri1, _theta);
                _punto2.Z = _z(Ri2, _theta);
                _punto2 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto2);
                _punto3.X = xx[i + 1];
                _punto3.Y = _y(Ri3, _theta);
                _punto3.Z = _z(Ri4, _theta);
                _punto3 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto3);
                _theta = _theta - _dtheta;
                _punto4.X = xx[i + 1];
                _punto4.Y = _y(Ri3, _theta);
                _punto4.Z = _z(Ri4, _theta);
                _punto4 = Operations.MatrixPerVector3(matrixChangeTheReferenceSystem, _punto4);

                boundingSphere.Center += _punto1;
                boundingSphere.Center += _punto2;
                boundingSphere.Center += _punto3;
                boundingSphere.Center += _punto4;

                 // Mean of the eight corners. Example: if the outer corners sum to (40,0,0) and
                 // the inner ones to (24,0,0), the centre is (64/8,0,0) = (8,0,0).
                 boundingSphere.Center /= 8;

                // _punto3 now holds the inner corner at the top station and angleLast.
                Vector3 _puntoB = _punto3;
                 // The radius is 0.6 times the diagonal from the outer bottom corner at angleFirst
                 // to the inner top corner at angleLast, a little over half of it. Example: a
                 // diagonal of 50 gives radius 30.
                 boundingSphere.Radius = (_puntoB - _puntoA).Length() * 0.6f;

            }
            catch (Exception)
            {
            }

            // On an exception the sphere is returned as far as it was filled in.
            return boundingSphere;
        }
    }
}
