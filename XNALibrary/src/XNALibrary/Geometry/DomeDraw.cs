/*
 * Draws and hit-tests a dome made of two nested ellipsoid shells cut by a horizontal plane: an
 * outer surface, an inner surface, a flat ring joining them at the equator, and a ring joining
 * them at the cut. Each public method samples the parametric formulas Xp, Yp and Zp on a
 * latitude-by-longitude grid and turns each grid cell into four corners. It moves those corners
 * through one matrix built from the axis direction e1 and Center1, then hands each quad to
 * Patch.Draw, Polyline.Draw or PickingEngine.RayIntersectsPatch. The overloads differ in full turn
 * versus angular sector, textured versus flat-colored body, and how the vertical semi-axis and the
 * cut are derived. No state is kept between calls.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using UtilityLibrary.Matematics;
using XNALibrary.UIDeviceControl;

namespace XNALibrary.Geometry
{
    /// <summary>
    /// Stateless helper: every method rebuilds the whole grid and the transform from its arguments
    /// on each call, so drawing and picking cost the same grid walk every time.
    /// </summary>
    public static class DomeDraw
    {
        //
        // Summary:
        //     Eq. parametrica dell'ellisse
        static float Xp(float R, float T, float F)
        {
            // X of the point at longitude T and latitude F, where F is measured up from the
            // equator: R·cos F·cos T. With F=0 and T=0 it returns R, and at F=π/2 it returns 0 for
            // any T, so the top row of the grid collapses onto the axis when a shell is closed at
            // its pole.
            return R * Operations.Cos(F, 6) * Operations.Cos(T, 6);
        }
        //
        // Summary:
        //     Eq. parametrica dell'ellisse
        static float Yp(float R, float T, float F)
        {
            // Pairs with Xp through sin T, and each receives its own radius from the callers (Rx…
            // for X, Ry… for Y). The ring at latitude F is therefore an ellipse with semi-axes
            // Rx·cos F and Ry·cos F. At F=0 and T=π/2 it returns R.
            return R * Operations.Cos(F, 6) * Operations.Sin(T, 6);
        }
        //
        // Summary:
        //     Eq. parametrica dell'ellisse
        static float Zp(float R, float F)
        {
            // Height depends only on the latitude, so every grid ring lies in one horizontal plane
            // before the matrix is applied. Zp(R, asin(h/R)) equals h, which is how the cut
            // latitudes computed below land the top rings at the requested height.
            return R * Operations.Sin(F, 6);
        }
        //
        // Summary:
        //     Disegna un ellissoide tagliato in un piano
        public static void Draw(ref GraphicsDevice dev, ref Camera Camera, 
            Vector3 Center1, Vector3 e1, 
            float RxEst, float RyEst, float RzEst,
            float RxInt, float RyInt, float RzInt,
            float Zsup, 
            int Nz, int Np, 
            Microsoft.Xna.Framework.Graphics.Texture2D texture, float scaleFactor,
            Microsoft.Xna.Framework.Color ColorSection, float AlphaSection,
            Microsoft.Xna.Framework.Color ColorBorder, float ThicknessBorder)
        {
            // XNA's Color * float scales all four channels, so the section color is premultiplied
            // by AlphaSection once, before any strip uses it.
            ColorSection *= AlphaSection;
            // An exception thrown anywhere inside ends the remaining drawing and is discarded; the
            // caller gets no signal.
            try
            {
                Microsoft.Xna.Framework.Vector3 V1 = new Microsoft.Xna.Framework.Vector3(),
                 V2 = new Microsoft.Xna.Framework.Vector3(),
                 V3 = new Microsoft.Xna.Framework.Vector3(),
                 V4 = new Microsoft.Xna.Framework.Vector3();
                // Normalizing matters because Acos reads e1.X as a cosine. For example, e1=(0,2,0)
                // becomes (0,1,0), which gives Acos(0), or 90°.
                e1.Normalize();
                float x, y, delta2, piastellePerDelta2;
                // Calcolo angolo rotazione asse lungo
                double angoloMatrice1 = Math.Acos(e1.X);
                // Cross(UnitX, e1).Z equals e1.Y, so any e1 with negative Y is mapped to 2π minus
                // the angle. For example, e1=(0,−1,0) gives Acos(0)=π/2, which becomes 3π/2, or
                // 270°. e1.Z affects the angle only through the normalization.
                if (Microsoft.Xna.Framework.Vector3.Cross(Microsoft.Xna.Framework.Vector3.UnitX, e1).Z < 0)
                {
                    angoloMatrice1 = Math.PI * 2 - angoloMatrice1;
                }
                // The angle is handed to MatriceRotoTraslazioneDeformazione in degrees, as its
                // third angle argument.
                angoloMatrice1 *= 180 / Math.PI;
                // One matrix serves the whole dome: the angle derived from e1, translation by
                // Center1, and three scale factors of 1. Every corner below is built in local
                // coordinates, with Zp giving the height, and then goes through this matrix via
                // Vector3PerMatrix.
                Matrix ScalingRotationTranslation = Operations.MatriceRotoTraslazioneDeformazione(0, 0, (float)angoloMatrice1, Center1.X, Center1.Y, Center1.Z, 1f, 1f, 1f);

                //Cupola esterna
                float CentroTolemeo, CentroTolemeoInt;
                // Sets the latitude of the cut on the outer shell. It is π/2 (closed at the pole)
                // when Zsup exceeds RzEst, asin(Zsup/RzEst) in between, and 0 when Zsup ≤ 0, which
                // flattens every ring onto the equator. Example: Zsup=5 and RzEst=10 give
                // asin(0.5)=π/6.
                if (Zsup > RzEst)
                {
                    CentroTolemeo = (float)Math.PI / 2;
                }
                else
                {
                    if (Zsup > 0)
                        CentroTolemeo = (float)Math.Asin(Zsup / RzEst);
                    else
                        CentroTolemeo = 0;
                }
                // Nz+1 latitude bands run from the equator up to the cut. With the π/6 example and
                // Nz=5, each band spans π/36. The +1 keeps the divisor nonzero at Nz=0, which
                // still yields one band.
                delta2 = CentroTolemeo / (Nz + 1);
                // Np+1 cells go around the full turn. Np=6 gives 7 cells of 2π/7, and the last
                // cell ends at 2π, so the ring closes on its start.
                piastellePerDelta2 = ((float)Math.PI * 2) / (Np + 1);
                //Nei parallelepipedi sottost. alla 1a calotta si inizia dall'Equatore
                x = -delta2;
                // x holds the lower latitude of the current band. Starting at −delta2 and adding
                // delta2 at the top of each pass makes band i begin at i·delta2.
                for (int i = 0; i <= Nz; i++)
                {
                    x += delta2;
                    y = 0;
                    for (int j = 0; j <= Np; j++)
                    {
                        // The corners walk the cell as V1 (y,x) → V2 (y+step,x) → V3
                        // (y+step,x+delta2) → V4 (y,x+delta2). That is why x and y are stepped up
                        // and back down between corners instead of being read from loop indices.
                        V1.X = Xp(RxEst, y, x); V1.Y = Yp(RyEst, y, x); V1.Z = Zp(RzEst, x);
                        V1 = Operations.Vector3PerMatrix(V1, ScalingRotationTranslation);
                        y += piastellePerDelta2;
                        V2.X = Xp(RxEst, y, x); V2.Y = Yp(RyEst, y, x); V2.Z = Zp(RzEst, x);
                        V2 = Operations.Vector3PerMatrix(V2, ScalingRotationTranslation);
                        x += delta2;
                        V3.X = Xp(RxEst, y, x); V3.Y = Yp(RyEst, y, x); V3.Z = Zp(RzEst, x);
                        V3 = Operations.Vector3PerMatrix(V3, ScalingRotationTranslation);
                        y -= piastellePerDelta2;
                        V4.X = Xp(RxEst, y, x); V4.Y = Yp(RyEst, y, x); V4.Z = Zp(RzEst, x);
                        V4 = Operations.Vector3PerMatrix(V4, ScalingRotationTranslation);

                        // Only the two shells use the texture and scaleFactor; the two joining
                        // rings below are filled with the flat ColorSection.
                        Patch.Draw(V1, V2, V3, V4, texture, scaleFactor, true);
                        // Restores x to the band's lower latitude and advances y to the next
                        // cell's start. Dropping either line shifts every following cell in the
                        // band.
                        x -= delta2;
                        y += piastellePerDelta2;
                    }
                }
                //Cupola interna
                if (Zsup > RzInt)
                {
                    // The inner shell gets its own cut latitude from RzInt, so it meets the same
                    // plane Zsup at a steeper latitude when RzInt is smaller. For example, Zsup=5
                    // and RzInt=8 give asin(0.625)≈0.675 rad, against π/6 for RzEst=10. It closes
                    // at its pole once Zsup exceeds RzInt.
                    CentroTolemeoInt = (float)Math.PI / 2;
                }
                else
                {
                    if (Zsup > 0)
                        CentroTolemeoInt = (float)Math.Asin(Zsup / RzInt);
                    else
                        CentroTolemeoInt = 0;
                }
                // delta2 is recomputed from the inner cut angle, so the inner bands are generally
                // not at the same latitudes as the outer ones.
                delta2 = CentroTolemeoInt / (Nz + 1);
                // This yields the same value as for the outer shell. The two ring loops below
                // reuse whatever value is left here.
                piastellePerDelta2 = ((float)Math.PI * 2) / (Np + 1);
                //Nei parallelepipedi sottost. alla 1a calotta si inizia dall'Equatore
                x = -delta2;
                for (int i = 0; i <= Nz; i++)
                {
                    x += delta2;
                    y = 0;
                    for (int j = 0; j <= Np; j++)
                    {
                        V1.X = Xp(RxInt, y, x); V1.Y = Yp(RyInt, y, x); V1.Z = Zp(RzInt, x);
                        V1 = Operations.Vector3PerMatrix(V1, ScalingRotationTranslation);
                        y += piastellePerDelta2;
                        V2.X = Xp(RxInt, y, x); V2.Y = Yp(RyInt, y, x); V2.Z = Zp(RzInt, x);
                        V2 = Operations.Vector3PerMatrix(V2, ScalingRotationTranslation);
                        x += delta2;
                        V3.X = Xp(RxInt, y, x); V3.Y = Yp(RyInt, y, x); V3.Z = Zp(RzInt, x);
                        V3 = Operations.Vector3PerMatrix(V3, ScalingRotationTranslation);
                        y -= piastellePerDelta2;
                        V4.X = Xp(RxInt, y, x); V4.Y = Yp(RyInt, y, x); V4.Z = Zp(RzInt, x);
                        V4 = Operations.Vector3PerMatrix(V4, ScalingRotationTranslation);

                        // The corners go in as V4..V1, the reverse of the outer shell, so inner
                        // quads get the opposite corner order.
                        Patch.Draw(V4, V3, V2, V1, texture, scaleFactor, true);
                        x -= delta2;
                        y += piastellePerDelta2;
                    }
                }
                //Dorso lungo asse
                x = 0;
                // x=0 is the equator, where Zp is 0 for both radii. These quads therefore lie in
                // one plane and close the dome's base between the outer and inner ellipses.
                y = 0;
                for (int j = 0; j <= Np; j++)
                {
                    // V1 and V2 are on the outer shell and V3 and V4 on the inner one, at the same
                    // two longitudes, so each quad is one sector of the ring between the two
                    // ellipses.
                    V1.X = Xp(RxEst, y, x); V1.Y = Yp(RyEst, y, x); V1.Z = Zp(RzEst, x);
                    V1 = Operations.Vector3PerMatrix(V1, ScalingRotationTranslation);
                    y += piastellePerDelta2;
                    V2.X = Xp(RxEst, y, x); V2.Y = Yp(RyEst, y, x); V2.Z = Zp(RzEst, x);
                    V2 = Operations.Vector3PerMatrix(V2, ScalingRotationTranslation);
                    V3.X = Xp(RxInt, y, x); V3.Y = Yp(RyInt, y, x); V3.Z = Zp(RzInt, x);
                    V3 = Operations.Vector3PerMatrix(V3, ScalingRotationTranslation);
                    y -= piastellePerDelta2;
                    V4.X = Xp(RxInt, y, x); V4.Y = Yp(RyInt, y, x); V4.Z = Zp(RzInt, x);
                    V4 = Operations.Vector3PerMatrix(V4, ScalingRotationTranslation);

                    // Filled with ColorSection. The two Polyline calls trace only the outer edge
                    // V1–V2 and the inner edge V3–V4, not the radial sides, so consecutive quads
                    // draw two continuous border curves.
                    Patch.Draw(V4, V3, V2, V1, ColorSection);
                    Polyline.Draw(V1, V2, ColorBorder, ThicknessBorder);
                    Polyline.Draw(V3, V4, ColorBorder, ThicknessBorder);
                    y += piastellePerDelta2;
                }
                //Dorso verticale
                y = 0;
                for (int j = 0; j <= Np; j++)
                {
                    x = CentroTolemeo;
                    // The outer corners sit at CentroTolemeo and the inner ones at
                    // CentroTolemeoInt. When Zsup is at or below both vertical semi-axes, all four
                    // corners reach height Zsup and the ring lies in the cut plane. A shell closed
                    // at its pole instead puts its corners on the axis.
                    V1.X = Xp(RxEst, y, x); V1.Y = Yp(RyEst, y, x); V1.Z = Zp(RzEst, x);
                    V1 = Operations.Vector3PerMatrix(V1, ScalingRotationTranslation);
                    y += piastellePerDelta2;
                    V2.X = Xp(RxEst, y, x); V2.Y = Yp(RyEst, y, x); V2.Z = Zp(RzEst, x);
                    V2 = Operations.Vector3PerMatrix(V2, ScalingRotationTranslation);
                    x = CentroTolemeoInt;
                    V3.X = Xp(RxInt, y, x); V3.Y = Yp(RyInt, y, x); V3.Z = Zp(RzInt, x);
                    V3 = Operations.Vector3PerMatrix(V3, ScalingRotationTranslation);
                    y -= piastellePerDelta2;
                    V4.X = Xp(RxInt, y, x); V4.Y = Yp(RyInt, y, x); V4.Z = Zp(RzInt, x);
                    V4 = Operations.Vector3PerMatrix(V4, ScalingRotationTranslation);
                    
                    // Passed as V1..V4 here, while the base ring uses V4..V1, so the two joining
                    // rings get opposite corner order.
                    Patch.Draw(V1, V2, V3, V4, ColorSection);
                    Polyline.Draw(V1, V2, ColorBorder, ThicknessBorder);
                    Polyline.Draw(V3, V4, ColorBorder, ThicknessBorder);
                    y += piastellePerDelta2;
                }
            }
            catch (Exception)
            {
            }
        }
        //
        // Summary:
        //     Norme dell'intervallo angolare Angle2-Angle1 uguale alla norma dell'intervallo angolare 2PIGreca
        //
        // Percentuale:
        //     Norme dell'arco di ellisse disegnato su un asse uguale alla norma circonferenza interasse
        public static void Draw(ref GraphicsDevice dev, ref Camera Camera,
            Vector3 Center1, Vector3 e1,
            float RxEst, float RyEst, float RzEst,
            float RxInt, float RyInt, float RzInt,
            float Zsup,
            float angleFirst, float angleLast,
            int Nz, int Np,
            Microsoft.Xna.Framework.Color ColorBody, float AlphaBody,
            Microsoft.Xna.Framework.Color ColorSection, float AlphaSection, 
            Microsoft.Xna.Framework.Color ColorBorder, float ThicknessBorder)
        {
            // Both fill colors are premultiplied by their own alpha before the grid walk starts;
            // the border color is used as given.
            ColorBody *= AlphaBody;
            ColorSection *= AlphaSection;
            try
            {
                // The sector limits arrive in degrees and are converted with Operations.deg2rad.
                // An angleLast smaller than angleFirst makes the step negative, so the cells run
                // the other way round.
                angleLast *= Operations.deg2rad;
                angleFirst *= Operations.deg2rad;
                Microsoft.Xna.Framework.Vector3 V1 = new Microsoft.Xna.Framework.Vector3(),
                 V2 = new Microsoft.Xna.Framework.Vector3(),
                 V3 = new Microsoft.Xna.Framework.Vector3(),
                 V4 = new Microsoft.Xna.Framework.Vector3();
                e1.Normalize();
                float x, y, delta2, piastellePerDelta2;
                // Calcolo angolo rotazione asse lungo
                double angoloMatrice1 = Math.Acos(e1.X);
                if (Microsoft.Xna.Framework.Vector3.Cross(Microsoft.Xna.Framework.Vector3.UnitX, e1).Z < 0)
                {
                    angoloMatrice1 = Math.PI * 2 - angoloMatrice1;
                }
                angoloMatrice1 *= 180 / Math.PI;
                // Built from e1 and Center1 exactly as in the full-turn overload, so a sector is
                // measured in the same local frame.
                Matrix ScalingRotationTranslation = Operations.MatriceRotoTraslazioneDeformazione(0, 0, (float)angoloMatrice1, Center1.X, Center1.Y, Center1.Z, 1f, 1f, 1f);

                //Cupola esterna
                float CentroTolemeo, CentroTolemeoInt;
                // Computes the outer cut latitude with the same three cases as the full-turn
                // overload: pole, asin(Zsup/RzEst), or equator.
                if (Zsup > RzEst)
                {
                    CentroTolemeo = (float)Math.PI / 2;
                }
                else
                {
                    if (Zsup > 0)
                        CentroTolemeo = (float)Math.Asin(Zsup / RzEst);
                    else
                        CentroTolemeo = 0;
                }
                delta2 = CentroTolemeo / (Nz + 1);
                // The sector is split into Np+1 cells. For example, 0° to 90° with Np=2 gives
                // steps of π/6, and y ends each row exactly at angleLast. Equal limits give a zero
                // step and degenerate quads.
                piastellePerDelta2 = (angleLast - angleFirst) / (Np + 1);
                //Nei parallelepipedi sottost. alla 1a calotta si inizia dall'Equatore
                x = -delta2;
                for (int i = 0; i <= Nz; i++)
                {
                    x += delta2;
                    // The outer shell starts its longitude at angleFirst, like the inner shell
                    // and the cut strips.
                    y = angleFirst;
                    for (int j = 0; j <= Np; j++)
                    {
                        // Uses the same corner walk as the full-turn overload; only the start
                        // longitude, the step and the flat ColorBody fill differ.
                        V1.X = Xp(RxEst, y, x); V1.Y = Yp(RyEst, y, x); V1.Z = Zp(RzEst, x);
                        V1 = Operations.Vector3PerMatrix(V1, ScalingRotationTranslation);
                        y += piastellePerDelta2;
                        V2.X = Xp(RxEst, y, x); V2.Y = Yp(RyEst, y, x); V2.Z = Zp(RzEst, x);
                        V2 = Operations.Vector3PerMatrix(V2, ScalingRotationTranslation);
                        x += delta2;
                        V3.X = Xp(RxEst, y, x); V3.Y = Yp(RyEst, y, x); V3.Z = Zp(RzEst, x);
                        V3 = Operations.Vector3PerMatrix(V3, ScalingRotationTranslation);
                        y -= piastellePerDelta2;
                        V4.X = Xp(RxEst, y, x); V4.Y = Yp(RyEst, y, x); V4.Z = Zp(RzEst, x);
                        V4 = Operations.Vector3PerMatrix(V4, ScalingRotationTranslation);
                        
                        //Draw
                        Patch.Draw(V1, V2, V3, V4, ColorBody);

                        x -= delta2;
                        y += piastellePerDelta2;
                    }
                }
                //Cupola interna
                if (Zsup > RzInt)
                {
                    CentroTolemeoInt = (float)Math.PI / 2;
                }
                else
                {
                    if (Zsup > 0)
                        CentroTolemeoInt = (float)Math.Asin(Zsup / RzInt);
                    else
                        CentroTolemeoInt = 0;
                }
                // Inner band size comes from the inner cut angle, so the inner bands need not line
                // up with the outer ones.
                delta2 = CentroTolemeoInt / (Nz + 1);
                piastellePerDelta2 = (angleLast - angleFirst) / (Np + 1);
                //Nei parallelepipedi sottost. alla 1a calotta si inizia dall'Equatore
                x = -delta2;
                for (int i = 0; i <= Nz; i++)
                {
                    x += delta2;
                    y = angleFirst;
                    for (int j = 0; j <= Np; j++)
                    {
                        V1.X = Xp(RxInt, y, x); V1.Y = Yp(RyInt, y, x); V1.Z = Zp(RzInt, x);
                        V1 = Operations.Vector3PerMatrix(V1, ScalingRotationTranslation);
                        y += piastellePerDelta2;
                        V2.X = Xp(RxInt, y, x); V2.Y = Yp(RyInt, y, x); V2.Z = Zp(RzInt, x);
                        V2 = Operations.Vector3PerMatrix(V2, ScalingRotationTranslation);
                        x += delta2;
                        V3.X = Xp(RxInt, y, x); V3.Y = Yp(RyInt, y, x); V3.Z = Zp(RzInt, x);
                        V3 = Operations.Vector3PerMatrix(V3, ScalingRotationTranslation);
                        y -= piastellePerDelta2;
                        V4.X = Xp(RxInt, y, x); V4.Y = Yp(RyInt, y, x); V4.Z = Zp(RzInt, x);
                        V4 = Operations.Vector3PerMatrix(V4, ScalingRotationTranslation);
                        
                        //Draw
                        Patch.Draw(V4, V3, V2, V1, ColorBody);

                        x -= delta2;
                        y += piastellePerDelta2;
                    }
                }
                //Dorso 
                x = 0;
                // The base ring starts at angleFirst and uses the step left by the inner shell,
                // which equals the outer one because both come from the same sector width.
                y = angleFirst;
                for (int j = 0; j <= Np; j++)
                {
                    V1.X = Xp(RxEst, y, x); V1.Y = Yp(RyEst, y, x); V1.Z = Zp(RzEst, x);
                    V1 = Operations.Vector3PerMatrix(V1, ScalingRotationTranslation);
                    y += piastellePerDelta2;
                    V2.X = Xp(RxEst, y, x); V2.Y = Yp(RyEst, y, x); V2.Z = Zp(RzEst, x);
                    V2 = Operations.Vector3PerMatrix(V2, ScalingRotationTranslation);
                    V3.X = Xp(RxInt, y, x); V3.Y = Yp(RyInt, y, x); V3.Z = Zp(RzInt, x);
                    V3 = Operations.Vector3PerMatrix(V3, ScalingRotationTranslation);
                    y -= piastellePerDelta2;
                    V4.X = Xp(RxInt, y, x); V4.Y = Yp(RyInt, y, x); V4.Z = Zp(RzInt, x);
                    V4 = Operations.Vector3PerMatrix(V4, ScalingRotationTranslation);

                    // Uses the same corner order and edge outlines as the full-turn base ring,
                    // limited to the sector.
                    Patch.Draw(V4, V3, V2, V1, ColorSection);
                    Polyline.Draw(V1, V2, ColorBorder, ThicknessBorder);
                    Polyline.Draw(V3, V4, ColorBorder, ThicknessBorder);
                    y += piastellePerDelta2;
                }
                //Dorso verticale
                y = angleFirst;
                for (int j = 0; j <= Np; j++)
                {
                    // The top ring pairs the outer cut ring with the inner cut ring cell by cell
                    // across the sector; x switches between the two latitudes inside each pass.
                    x = CentroTolemeo;
                    V1.X = Xp(RxEst, y, x); V1.Y = Yp(RyEst, y, x); V1.Z = Zp(RzEst, x);
                    V1 = Operations.Vector3PerMatrix(V1, ScalingRotationTranslation);
                    y += piastellePerDelta2;
                    V2.X = Xp(RxEst, y, x); V2.Y = Yp(RyEst, y, x); V2.Z = Zp(RzEst, x);
                    V2 = Operations.Vector3PerMatrix(V2, ScalingRotationTranslation);
                    x = CentroTolemeoInt;
                    V3.X = Xp(RxInt, y, x); V3.Y = Yp(RyInt, y, x); V3.Z = Zp(RzInt, x);
                    V3 = Operations.Vector3PerMatrix(V3, ScalingRotationTranslation);
                    y -= piastellePerDelta2;
                    V4.X = Xp(RxInt, y, x); V4.Y = Yp(RyInt, y, x); V4.Z = Zp(RzInt, x);
                    V4 = Operations.Vector3PerMatrix(V4, ScalingRotationTranslation);

                    Patch.Draw(V1, V2, V3, V4, ColorSection);
                    Polyline.Draw(V1, V2, ColorBorder, ThicknessBorder);
                    Polyline.Draw(V3, V4, ColorBorder, ThicknessBorder);
                    y += piastellePerDelta2;
                }
            }
            catch (Exception)
            {
            }
        }
        //
        // Summary:
        //     Norme dell'intervallo angolare Angle2-Angle1 uguale alla norma dell'intervallo angolare 2PIGreca
        public static void Draw2(ref GraphicsDevice dev, ref Camera Camera,
            Vector3 Center1, Vector3 e1,
            float RxEst, float RyEst, float ZsupEst,
            float RxInt, float RyInt, float ThicknessDomeInKey, float Rsup,
            float angleFirst, float angleLast,
            int Nz, int Np,
            Microsoft.Xna.Framework.Color ColorBody, float AlphaBody,
            Microsoft.Xna.Framework.Color ColorSection, float AlphaSection, 
            Microsoft.Xna.Framework.Color ColorBorder, float ThicknessBorder)
        {
            ColorBody *= AlphaBody;
            ColorSection *= AlphaSection;
            try
            {
                // Degrees are converted to radians before any longitude is used, as in the other
                // sector overload.
                angleLast *= Operations.deg2rad;
                angleFirst *= Operations.deg2rad;
                Microsoft.Xna.Framework.Vector3 V1 = new Microsoft.Xna.Framework.Vector3(),
                 V2 = new Microsoft.Xna.Framework.Vector3(),
                 V3 = new Microsoft.Xna.Framework.Vector3(),
                 V4 = new Microsoft.Xna.Framework.Vector3();
                e1.Normalize();
                float x, y, delta2, piastellePerDelta2;
                // Calcolo angolo rotazione asse lungo
                double angoloMatrice1 = Math.Acos(e1.X);
                if (Microsoft.Xna.Framework.Vector3.Cross(Microsoft.Xna.Framework.Vector3.UnitX, e1).Z < 0)
                {
                    // When e1 points to negative Y, the angle is mirrored to 2π minus itself.
                    angoloMatrice1 = Math.PI * 2 - angoloMatrice1;
                }
                angoloMatrice1 *= 180 / Math.PI;
                Matrix ScalingRotationTranslation = Operations.MatriceRotoTraslazioneDeformazione(0, 0, (float)angoloMatrice1, Center1.X, Center1.Y, Center1.Z, 1f, 1f, 1f);

                // external dome
                float CentroTolemeo, CentroTolemeoInt, RzEst=0; 
                // Here the cut latitude comes from the cut radius Rsup measured on the X
                // semi-axis. Because Xp at T=0 is RxEst·cos F, the code takes F=acos(Rsup/RxEst).
                // Rsup above RxEst clamps the result to π/2. Example: RxEst=10 and Rsup=5 give
                // π/3. For Rsup between 0 and RxEst the angle stays between 0 and π/2.
                if (Rsup > RxEst)
                {
                    CentroTolemeo = (float)Math.PI / 2;
                }
                else
                {
                    CentroTolemeo = (float)Math.Acos(Rsup / RxEst);
                }
                // RzEst is chosen so that Zp(RzEst, CentroTolemeo) equals ZsupEst, which puts the
                // outer cut at height ZsupEst. With π/3 and ZsupEst=6, RzEst=6/0.866≈6.93. At an
                // angle of 0 (Rsup equal to RxEst) the division is skipped and RzEst is ZsupEst.
                // At π/2, sin is 1, so RzEst is also ZsupEst.
                if (CentroTolemeo > 0)
                    RzEst = ZsupEst / (float)Math.Sin(CentroTolemeo);
                else
                    RzEst = ZsupEst;

                // The outer bands split the derived cut angle; the sector split follows, as in the
                // second Draw.
                delta2 = CentroTolemeo / (Nz + 1);
                // The outer shell uses the sector width for its step, like the inner shell and
                // the strips.
                piastellePerDelta2 = (angleLast - angleFirst) / (Np + 1);
                //Nei parallelepipedi sottost. alla 1a calotta si inizia dall'Equatore
                x = -delta2;
                for (int i = 0; i <= Nz; i++)
                {
                    x += delta2;
                    y = angleFirst;
                    for (int j = 0; j <= Np; j++)
                    {
                        V1.X = Xp(RxEst, y, x); V1.Y = Yp(RyEst, y, x); V1.Z = Zp(RzEst, x);
                        V1 = Operations.Vector3PerMatrix(V1, ScalingRotationTranslation);
                        y += piastellePerDelta2;
                        V2.X = Xp(RxEst, y, x); V2.Y = Yp(RyEst, y, x); V2.Z = Zp(RzEst, x);
                        V2 = Operations.Vector3PerMatrix(V2, ScalingRotationTranslation);
                        x += delta2;
                        V3.X = Xp(RxEst, y, x); V3.Y = Yp(RyEst, y, x); V3.Z = Zp(RzEst, x);
                        V3 = Operations.Vector3PerMatrix(V3, ScalingRotationTranslation);
                        y -= piastellePerDelta2;
                        V4.X = Xp(RxEst, y, x); V4.Y = Yp(RyEst, y, x); V4.Z = Zp(RzEst, x);
                        V4 = Operations.Vector3PerMatrix(V4, ScalingRotationTranslation);

                        Patch.Draw(V1, V2, V3, V4, ColorBody);
                        x -= delta2;
                        y += piastellePerDelta2;
                    }
                }
                // inner dome surface
                float Rz = RzEst - ThicknessDomeInKey;
                // The inner vertical semi-axis Rz is RzEst minus ThicknessDomeInKey, while the
                // horizontal radii come from RxInt and RyInt. The inner cut is then found against
                // the same height ZsupEst. With RzEst≈6.93 and a thickness of 0.5, Rz≈6.43 and
                // asin(6/6.43)≈1.20 rad. With a thickness of 1, Rz≈5.93 < 6, so the inner shell
                // closes at its pole below the cut.
                if (ZsupEst > Rz)
                {
                    CentroTolemeoInt = (float)Math.PI / 2;
                }
                else
                {
                    if (ZsupEst > 0)
                        CentroTolemeoInt = (float)Math.Asin(ZsupEst / Rz);
                    else
                        CentroTolemeoInt = 0;
                }
                // Inner bands split the inner cut angle, as in the other overloads.
                delta2 = CentroTolemeoInt / (Nz + 1);
                piastellePerDelta2 = (angleLast - angleFirst) / (Np + 1);
                //Nei parallelepipedi sottost. alla 1a calotta si inizia dall'Equatore
                x = -delta2;
                for (int i = 0; i <= Nz; i++)
                {
                    x += delta2;
                    y = angleFirst;
                    for (int j = 0; j <= Np; j++)
                    {
                        // Heights on the inner shell use the derived Rz rather than any argument,
                        // so the shell thickness along the axis is set by ThicknessDomeInKey.
                        V1.X = Xp(RxInt, y, x); V1.Y = Yp(RyInt, y, x); V1.Z = Zp(Rz, x);
                        V1 = Operations.Vector3PerMatrix(V1, ScalingRotationTranslation);
                        y += piastellePerDelta2;
                        V2.X = Xp(RxInt, y, x); V2.Y = Yp(RyInt, y, x); V2.Z = Zp(Rz, x);
                        V2 = Operations.Vector3PerMatrix(V2, ScalingRotationTranslation);
                        x += delta2;
                        V3.X = Xp(RxInt, y, x); V3.Y = Yp(RyInt, y, x); V3.Z = Zp(Rz, x);
                        V3 = Operations.Vector3PerMatrix(V3, ScalingRotationTranslation);
                        y -= piastellePerDelta2;
                        V4.X = Xp(RxInt, y, x); V4.Y = Yp(RyInt, y, x); V4.Z = Zp(Rz, x);
                        V4 = Operations.Vector3PerMatrix(V4, ScalingRotationTranslation);

                        // The inner quads are reversed, V4..V1, like the other inner shells.
                        Patch.Draw(V4, V3, V2, V1, ColorBody);
                        x -= delta2;
                        y += piastellePerDelta2;
                    }
                }
                //Dorso 
                x = 0;
                // The base ring joins the RxEst/RyEst ellipse to the RxInt/RyInt ellipse. RzEst
                // and Rz play no part there, because Zp is 0 at x=0.
                y = angleFirst;
                for (int j = 0; j <= Np; j++)
                {
                    V1.X = Xp(RxEst, y, x); V1.Y = Yp(RyEst, y, x); V1.Z = Zp(RzEst, x);
                    V1 = Operations.Vector3PerMatrix(V1, ScalingRotationTranslation);
                    y += piastellePerDelta2;
                    V2.X = Xp(RxEst, y, x); V2.Y = Yp(RyEst, y, x); V2.Z = Zp(RzEst, x);
                    V2 = Operations.Vector3PerMatrix(V2, ScalingRotationTranslation);
                    V3.X = Xp(RxInt, y, x); V3.Y = Yp(RyInt, y, x); V3.Z = Zp(Rz, x);
                    V3 = Operations.Vector3PerMatrix(V3, ScalingRotationTranslation);
                    y -= piastellePerDelta2;
                    V4.X = Xp(RxInt, y, x); V4.Y = Yp(RyInt, y, x); V4.Z = Zp(Rz, x);
                    V4 = Operations.Vector3PerMatrix(V4, ScalingRotationTranslation);

                    Patch.Draw(V4, V3, V2, V1, ColorSection);
                    Polyline.Draw(V1, V2, ColorBorder, ThicknessBorder);
                    Polyline.Draw(V3, V4, ColorBorder, ThicknessBorder);
                    y += piastellePerDelta2;
                }
                //Dorso verticale
                y = angleFirst;
                for (int j = 0; j <= Np; j++)
                {
                    // The top ring runs from the outer cut at CentroTolemeo to the inner cut at
                    // CentroTolemeoInt. Both reach height ZsupEst unless the inner shell closed at
                    // its pole below it.
                    x = CentroTolemeo;
                    V1.X = Xp(RxEst, y, x); V1.Y = Yp(RyEst, y, x); V1.Z = Zp(RzEst, x);
                    V1 = Operations.Vector3PerMatrix(V1, ScalingRotationTranslation);
                    y += piastellePerDelta2;
                    V2.X = Xp(RxEst, y, x); V2.Y = Yp(RyEst, y, x); V2.Z = Zp(RzEst, x);
                    V2 = Operations.Vector3PerMatrix(V2, ScalingRotationTranslation);
                    x = CentroTolemeoInt;
                    V3.X = Xp(RxInt, y, x); V3.Y = Yp(RyInt, y, x); V3.Z = Zp(Rz, x);
                    V3 = Operations.Vector3PerMatrix(V3, ScalingRotationTranslation);
                    y -= piastellePerDelta2;
                    V4.X = Xp(RxInt, y, x); V4.Y = Yp(RyInt, y, x); V4.Z = Zp(Rz, x);
                    V4 = Operations.Vector3PerMatrix(V4, ScalingRotationTranslation);

                    // Uses V1..V4 order and outer/inner edge outlines, matching the other top
                    // rings.
                    Patch.Draw(V1, V2, V3, V4, ColorSection);
                    Polyline.Draw(V1, V2, ColorBorder, ThicknessBorder);
                    Polyline.Draw(V3, V4, ColorBorder, ThicknessBorder);
                    y += piastellePerDelta2;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Hit-tests the same full-turn geometry as the first Draw. It visits the outer shell,
        /// inner shell, base ring and top ring in that order and returns true at the first quad
        /// that PickingEngine.RayIntersectsPatch accepts, so later quads are never tested even if
        /// they are closer. Distance goes to every test by reference and keeps whatever the tests
        /// leave in it. The grid defaults to Nz=5 and Np=6, so picks match the drawing only when
        /// the caller passes the counts used for Draw.
        /// </summary>
        public static bool RayIntersect(Ray ray,
            Vector3 Center1, Vector3 e1,
            float RxEst, float RyEst, float RzEst,
            float RxInt, float RyInt, float RzInt,
            float Zsup, ref float? Distance,
            int Nz = 5, int Np = 6)
        {
            Microsoft.Xna.Framework.Vector3 V1 = new Microsoft.Xna.Framework.Vector3(),
             V2 = new Microsoft.Xna.Framework.Vector3(),
             V3 = new Microsoft.Xna.Framework.Vector3(),
             V4 = new Microsoft.Xna.Framework.Vector3();
            try
            {
                e1.Normalize();
                float x, y, delta2, piastellePerDelta2;
                // Calcolo angolo rotazione asse lungo
                double angoloMatrice1 = Math.Acos(e1.X);
                // Derives the same e1 angle and mirroring as the drawing methods, so the tested
                // quads sit where Draw puts them.
                if (Microsoft.Xna.Framework.Vector3.Cross(Microsoft.Xna.Framework.Vector3.UnitX, e1).Z < 0)
                {
                    angoloMatrice1 = Math.PI * 2 - angoloMatrice1;
                }
                angoloMatrice1 *= 180 / Math.PI;
                Matrix ScalingRotationTranslation = Operations.MatriceRotoTraslazioneDeformazione(0, 0, (float)angoloMatrice1, Center1.X, Center1.Y, Center1.Z, 1f, 1f, 1f);

                //Cupola esterna
                float CentroTolemeo, CentroTolemeoInt;
                if (Zsup > RzEst)
                {
                    CentroTolemeo = (float)Math.PI / 2;
                }
                else
                {
                    if (Zsup > 0)
                        CentroTolemeo = (float)Math.Asin(Zsup / RzEst);
                    else
                        CentroTolemeo = 0;
                }
                // The cut latitudes and steps match the first Draw's for the same arguments, which
                // keeps the picking grid identical to the drawn one.
                delta2 = CentroTolemeo / (Nz + 1);
                piastellePerDelta2 = ((float)Math.PI * 2) / (Np + 1);
                //Nei parallelepipedi sottost. alla 1a calotta si inizia dall'Equatore
                x = -delta2;
                for (int i = 0; i <= Nz; i++)
                {
                    x += delta2;
                    y = 0;
                    for (int j = 0; j <= Np; j++)
                    {
                        V1.X = Xp(RxEst, y, x); V1.Y = Yp(RyEst, y, x); V1.Z = Zp(RzEst, x);
                        V1 = Operations.Vector3PerMatrix(V1, ScalingRotationTranslation);
                        y += piastellePerDelta2;
                        V2.X = Xp(RxEst, y, x); V2.Y = Yp(RyEst, y, x); V2.Z = Zp(RzEst, x);
                        V2 = Operations.Vector3PerMatrix(V2, ScalingRotationTranslation);
                        x += delta2;
                        V3.X = Xp(RxEst, y, x); V3.Y = Yp(RyEst, y, x); V3.Z = Zp(RzEst, x);
                        V3 = Operations.Vector3PerMatrix(V3, ScalingRotationTranslation);
                        y -= piastellePerDelta2;
                        V4.X = Xp(RxEst, y, x); V4.Y = Yp(RyEst, y, x); V4.Z = Zp(RzEst, x);
                        V4 = Operations.Vector3PerMatrix(V4, ScalingRotationTranslation);

                        // Both shells are tested with corners V1..V4. The reversed order used when
                        // drawing the inner shell is not repeated here.
                        if (PickingEngine.RayIntersectsPatch(ref ray, ref V1, ref V2, ref V3, ref V4, ref Distance))
                            return true;
                        x -= delta2;
                        y += piastellePerDelta2;
                    }
                }
                //Cupola interna
                if (Zsup > RzInt)
                {
                    CentroTolemeoInt = (float)Math.PI / 2;
                }
                else
                {
                    if (Zsup > 0)
                        CentroTolemeoInt = (float)Math.Asin(Zsup / RzInt);
                    else
                        CentroTolemeoInt = 0;
                }
                delta2 = CentroTolemeoInt / (Nz + 1);
                piastellePerDelta2 = ((float)Math.PI * 2) / (Np + 1);
                //Nei parallelepipedi sottost. alla 1a calotta si inizia dall'Equatore
                x = -delta2;
                for (int i = 0; i <= Nz; i++)
                {
                    x += delta2;
                    y = 0;
                    for (int j = 0; j <= Np; j++)
                    {
                        V1.X = Xp(RxInt, y, x); V1.Y = Yp(RyInt, y, x); V1.Z = Zp(RzInt, x);
                        V1 = Operations.Vector3PerMatrix(V1, ScalingRotationTranslation);
                        y += piastellePerDelta2;
                        V2.X = Xp(RxInt, y, x); V2.Y = Yp(RyInt, y, x); V2.Z = Zp(RzInt, x);
                        V2 = Operations.Vector3PerMatrix(V2, ScalingRotationTranslation);
                        x += delta2;
                        V3.X = Xp(RxInt, y, x); V3.Y = Yp(RyInt, y, x); V3.Z = Zp(RzInt, x);
                        V3 = Operations.Vector3PerMatrix(V3, ScalingRotationTranslation);
                        y -= piastellePerDelta2;
                        V4.X = Xp(RxInt, y, x); V4.Y = Yp(RyInt, y, x); V4.Z = Zp(RzInt, x);
                        V4 = Operations.Vector3PerMatrix(V4, ScalingRotationTranslation);

                        if (PickingEngine.RayIntersectsPatch(ref ray, ref V1, ref V2, ref V3, ref V4, ref Distance))
                            return true;
                        x -= delta2;
                        y += piastellePerDelta2;
                    }
                }
                //Dorso lungo asse
                x = 0;
                y = 0;
                for (int j = 0; j <= Np; j++)
                {
                    V1.X = Xp(RxEst, y, x); V1.Y = Yp(RyEst, y, x); V1.Z = Zp(RzEst, x);
                    V1 = Operations.Vector3PerMatrix(V1, ScalingRotationTranslation);
                    y += piastellePerDelta2;
                    V2.X = Xp(RxEst, y, x); V2.Y = Yp(RyEst, y, x); V2.Z = Zp(RzEst, x);
                    V2 = Operations.Vector3PerMatrix(V2, ScalingRotationTranslation);
                    V3.X = Xp(RxInt, y, x); V3.Y = Yp(RyInt, y, x); V3.Z = Zp(RzInt, x);
                    V3 = Operations.Vector3PerMatrix(V3, ScalingRotationTranslation);
                    y -= piastellePerDelta2;
                    V4.X = Xp(RxInt, y, x); V4.Y = Yp(RyInt, y, x); V4.Z = Zp(RzInt, x);
                    V4 = Operations.Vector3PerMatrix(V4, ScalingRotationTranslation);
                    // The base ring quad is tested as a whole; its border lines are not tested
                    // separately.
                    if (PickingEngine.RayIntersectsPatch(ref ray, ref V1, ref V2, ref V3, ref V4, ref Distance))
                        return true;
                    y += piastellePerDelta2;
                }
                //Dorso verticale
                y = 0;
                for (int j = 0; j <= Np; j++)
                {
                    x = CentroTolemeo;
                    V1.X = Xp(RxEst, y, x); V1.Y = Yp(RyEst, y, x); V1.Z = Zp(RzEst, x);
                    V1 = Operations.Vector3PerMatrix(V1, ScalingRotationTranslation);
                    y += piastellePerDelta2;
                    V2.X = Xp(RxEst, y, x); V2.Y = Yp(RyEst, y, x); V2.Z = Zp(RzEst, x);
                    V2 = Operations.Vector3PerMatrix(V2, ScalingRotationTranslation);
                    x = CentroTolemeoInt;
                    V3.X = Xp(RxInt, y, x); V3.Y = Yp(RyInt, y, x); V3.Z = Zp(RzInt, x);
                    V3 = Operations.Vector3PerMatrix(V3, ScalingRotationTranslation);
                    y -= piastellePerDelta2;
                    V4.X = Xp(RxInt, y, x); V4.Y = Yp(RyInt, y, x); V4.Z = Zp(RzInt, x);
                    V4 = Operations.Vector3PerMatrix(V4, ScalingRotationTranslation);
                    // This is the last test; a miss on every top-ring quad falls through to return
                    // false.
                    if (PickingEngine.RayIntersectsPatch(ref ray, ref V1, ref V2, ref V3, ref V4, ref Distance))
                        return true;
                    y += piastellePerDelta2;
                }
            }
            catch (System.Exception)
            {
            }
            // Reached when no quad reported a hit, or when an exception ended the search.
            return false;
        }
    }
}
