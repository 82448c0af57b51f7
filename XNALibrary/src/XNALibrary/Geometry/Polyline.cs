/*
 * Draws sequences of points as colored line strips or, when a positive thickness is given, as
 * chains of Cone segments, and tests rays against such chains. Drawing is gated by the shared
 * DontDraw field and UtilityLibrary.DefaultValues.DrawContour; one array overload clears
 * DrawContour when drawing throws, which silences later calls of every overload not passed
 * DrawAlways. The thin-line overloads copy the points into a VertexPositionColor array, repeat the
 * first point when Closed, and draw through the graphics device of Camera.current. The thick,
 * single-segment and list overloads route through these.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using XNALibrary.UIDeviceControl;
using UtilityLibrary.Matematics;

namespace XNALibrary.Geometry
{
    public static class Polyline
    {
        #region Property region

        /// <summary>
        /// When true, drawing calls return early; only the overloads given DrawAlways = true ignore
        /// it.
        /// </summary>
        public static bool DontDraw;

        #endregion

        #region Methods
        public static void Draw(bool Closed,Color Colore,float ThicknessBorder,params Vector3[] Punti)
        {
            if ( ! UtilityLibrary.DefaultValues.DrawContour) return ;
            if (DontDraw) return;

            Camera oCam = Camera.current;
            GraphicsDevice device = oCam.dev;
            VertexPositionColor[] vertices;
            // Closing the shape repeats Punti[0] as an extra last vertex, so the strip returns to
            // its start; this throws IndexOutOfRangeException when Punti is empty.
            if (Closed)
            {
                vertices = new VertexPositionColor[Punti.Length + 1];
                vertices[Punti.Length] = new VertexPositionColor(Punti[0], Colore);
            }
            else
            {
                vertices = new VertexPositionColor[Punti.Length  ];
            }
            for (int pi = 0; pi < Punti.Length; pi++)
            {
                vertices[pi] = new VertexPositionColor(Punti[pi], Colore);
            }
            // Per-vertex colour on, texture and lighting off, so the lines show exactly Colore,
            // unlit; the pass must be applied after these settings take effect.
            oCam.BasicEffect.VertexColorEnabled = true;
            oCam.BasicEffect.TextureEnabled = false;
            oCam.BasicEffect.LightingEnabled = false;
            oCam.BasicEffect.CurrentTechnique.Passes[0].Apply();
            // A line strip of n vertices has n - 1 segments: 4 closed points give 5 vertices and 4
            // lines.
            device.DrawUserPrimitives(PrimitiveType.LineStrip, vertices, 0, vertices.Length - 1);     
            
            vertices = null;
        }

        public static void Draw(ref Vector3[] Punti, bool Closed, Color Colore, bool DrawAlways = false)
        {
            // DrawAlways skips both global switches, so the line is drawn even while contours are
            // turned off.
            if (!DrawAlways)
            {
                if (!UtilityLibrary.DefaultValues.DrawContour) return;
                if (DontDraw) return;
            }
            Camera oCam = Camera.current;
            GraphicsDevice device = oCam.dev;
            VertexPositionColor[] vertices;
            if (Closed)
            {
                vertices = new VertexPositionColor[Punti.Length + 1];
                vertices[Punti.Length] = new VertexPositionColor(Punti[0], Colore);
            }
            else
            {
                vertices = new VertexPositionColor[Punti.Length];
            }
            for (int pi = 0; pi < Punti.Length; pi++)
            {
                vertices[pi] = new VertexPositionColor(Punti[pi], Colore);
            }
            oCam.BasicEffect.VertexColorEnabled = true;
            oCam.BasicEffect.TextureEnabled = false;
            oCam.BasicEffect.LightingEnabled = false;
            try
            {
                // Drawing is skipped, not failed, while the device is lost or resetting.
                if (device.GraphicsDeviceStatus == GraphicsDeviceStatus.Normal)
                {
                    oCam.BasicEffect.CurrentTechnique.Passes.First().Apply();
                    device.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineStrip, vertices, 0, vertices.Length - 1);
                }
            }
            catch
            {
                // Any drawing failure turns contour drawing off globally, so later gated calls
                // return at the check above.
                UtilityLibrary.DefaultValues.DrawContour = false;
            }
            vertices = null;
        }
        public static void Draw(ref List<Vector3> Punti, bool Closed, Color Colore)
        {
            if (!UtilityLibrary.DefaultValues.DrawContour) return;
            if (DontDraw) return;
            // Unlike the array overloads, this one does not configure or apply BasicEffect, so it
            // draws with whatever effect state is already bound.
            GraphicsDevice device = Camera.current.dev;
            try
            {
                VertexPositionColor[] vertices;
                if (Closed)
                {
                    vertices = new VertexPositionColor[Punti.Count + 1];
                    vertices[Punti.Count] = new VertexPositionColor(Punti[0], Colore);
                }
                else
                {
                    vertices = new VertexPositionColor[Punti.Count];
                }
                for (int pi = 0; pi < Punti.Count; pi++)
                {
                    vertices[pi] = new VertexPositionColor(Punti[pi], Colore);
                }
                device.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineStrip, vertices, 0, vertices.Length - 1);
            }
            catch(Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.WarningsAndErrors);
            }
        }
        public static void Draw(ref Vector3[] Punti, bool Closed, Color Colore, float thickness)
        {
            if (!UtilityLibrary.DefaultValues.DrawContour ) return;
            if (DontDraw) return;

            // A negative thickness draws nothing; zero falls back to thin lines through the array
            // overload with DrawAlways left false.
            if (thickness < 0.0f) return;

            if (!(thickness > 0.0f))
            {
                Draw(ref Punti, Closed, Colore);
                return;
            }
            // Each consecutive pair becomes one Cone with equal end radii, so n points give n - 1
            // cylinders, plus one from the last point back to the first when Closed.
            for(int i=0;i<Punti.Length-1;i++)
            {
                Cone.Draw(Punti[i], Punti[i + 1], thickness, thickness, Colore, 2, 1.0f);
            }
            if (Closed)
            {
                Cone.Draw(Punti[Punti.Length-1],Punti[0], thickness, thickness, Colore, 2, 1.0f);
            }
        }
        public static void Draw(ref List<Vector3> Punti, bool Closed, Color Colore,float thickness=1.0f)
        {
            if (!UtilityLibrary.DefaultValues.DrawContour) return;
            if (DontDraw) return;
            GraphicsDevice device = Camera.current.dev;
            try
            {
                // Resolves to the three-argument list overload, so the result is a thin line
                // strip; its exceptions are logged here as well.
                Draw( ref Punti, Closed, Colore);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.WarningsAndErrors);
            }
        }
        public static void Draw(Vector3 P1,Vector3 P2,Color Colore,float thickness=0.0f,bool DrawAlways=false)
        {
            if (!DrawAlways)
            {
                if (!UtilityLibrary.DefaultValues.DrawContour) return;
                if (DontDraw) return;
            }
            // A negative thickness draws nothing; any other value draws a thin two-point line.
            if (thickness < 0.0f) return;
            Vector3[] V;
            V = new Vector3[2];
            V[0] = P1;
            V[1] = P2;
            // DrawAlways is passed on so the array overload applies the same gating choice.
            Draw(ref V,false, Colore,DrawAlways);
            V = null;
        }

        public static bool RayIntersect(ref Ray ray,Vector3 P1,Vector3 P2,float thickness,ref float ? distance)
        {
            return Cone.RayIntersect(ray, P1, P2, thickness, thickness, ref distance, 6, 0f);
        }
        /// <summary>
        /// Segments are tested in order and the method returns at the first one Cone.RayIntersect
        /// reports as hit, so later segments are never tested; the closing segment is tested last
        /// and only when Closed.
        /// </summary>
        public static bool RayIntersect(ref Ray ray, ref Vector3[] Punti,float thickness,bool Closed,ref float ? distance)
        {
            for (int i = 0; i < Punti.Length - 1; i++)
            {
                if (Cone.RayIntersect(ray, Punti[i], Punti[i + 1], thickness, thickness, ref distance, 6, 0f)) return true;
            }
            if (Closed)
            {
                if (Cone.RayIntersect(ray, Punti[Punti.Length - 1], Punti[0], thickness, thickness, ref distance, 6, 0f)) return true;
            }
            return false;
        }
        #endregion
    }
}
