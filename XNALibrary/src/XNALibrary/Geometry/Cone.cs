/*
 * Draws a closed truncated cone between two points as flat quads and triangle fans, and tests a
 * ray against those same faces. Both public paths build each point in a local frame where X runs
 * from 0 at Nodo1 to L at Nodo2 and Y and Z trace a circle of radius R1 or R2. They then map it to
 * world space with the line rotation matrix. The static point and angle fields are shared scratch
 * space, so each call overwrites whatever the previous call left in them.
 */
using System;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using UtilityLibrary.Matematics;

namespace XNALibrary.Geometry;

public static class Cone
{
    // Puntos de la superficie del cono
    private static Vector3 _punto1;
    private static Vector3 _punto2;
    private static Vector3 _punto3;
    private static Vector3 _punto4;

    /// <summary>
    /// _theta is the running angle in radians and _dtheta the step per segment; both are reset at
    /// the start of every Draw and RayIntersect call.
    /// </summary>
    private static float _theta;
    private static float _dtheta;
    private static int _Np;

    /// <summary>
    /// Gives the local Y and Z of a rim point at radius R and angle T; Xp goes into Y and Yp into Z
    /// because X is the cone axis.
    /// </summary>
    private static float Xp(float R, float T) => R * Operations.Cos(T);

    private static float Yp(float R, float T) => R * Operations.Sin(T);

    /// <summary>
    /// Overload with no rim border; the default Np of 6 gives 7 segments around the axis.
    /// </summary>
    public static void Draw(Vector3 Nodo1, Vector3 Nodo2, float R1, float R2, Color Color, int Np = 6, float Alpha = 1)
    {
        Draw(Nodo1, Nodo2, R1, R2, Color, Np, Alpha, Border: false, Microsoft.Xna.Framework.Color.Black, 0);
    }
    /// <summary>
    /// Draws Np+1 segments, each as one side quad plus a cap triangle at each end whose radius is
    /// positive; an Np below 0 skips the loop and draws nothing.
    /// </summary>
    public static void Draw(Vector3 Nodo1, Vector3 Nodo2, float R1, float R2, Color Color, int Np, float Alpha, bool Border, Microsoft.Xna.Framework.Color BorderColor, float BorderThickness)
    {
        // Scales every channel, alpha included, by Alpha, so Alpha 0.5 halves each channel of the
        // colour.
        Color *= Alpha;

        float L = (Nodo2 - Nodo1).Length();
        Matrix Mloc2glb = Operations.GetLineRotationMatrixLocalToGlobal(Nodo1, Nodo2, 0);

        // With Np = 6, dtheta = 2π/7 ≈ 0.898 rad, and the seventh segment ends at 2π, which closes
        // the ring.
        _dtheta = MathHelper.TwoPi / (Np + 1);
        _theta = 0;
        // Inside one pass _theta is raised and lowered back for each vertex pair, so every block
        // starts at i*dtheta; only the final increment advances it.
        for (int i = 0; i <= Np; i++)
        {
            // Side quad corners: 1 and 2 lie on the Nodo1 rim at theta and theta+dtheta, and 3 and
            // 4 on the Nodo2 rim at theta+dtheta and theta, so the quad is walked around its
            // perimeter.
            _punto1.Y = Xp(R1, _theta);
            _punto1.Z = Yp(R1, _theta);
            _punto1.X = 0;
            _punto1 = Operations.MatrixPerVector3(Mloc2glb, _punto1);
            _theta += _dtheta;
            _punto2.Y = Xp(R1, _theta);
            _punto2.Z = Yp(R1, _theta);
            _punto2.X = 0;
            _punto2 = Operations.MatrixPerVector3(Mloc2glb, _punto2);
            _punto3.Y = Xp(R2, _theta);
            _punto3.Z = Yp(R2, _theta);
            _punto3.X = L;
            _punto3 = Operations.MatrixPerVector3(Mloc2glb, _punto3);
            _theta -= _dtheta;
            _punto4.Y = Xp(R2, _theta);
            _punto4.Z = Yp(R2, _theta);
            _punto4.X = L;
            _punto4 = Operations.MatrixPerVector3(Mloc2glb, _punto4);

            Patch.Draw(_punto1, _punto2, _punto3, _punto4, Color);

            // Start cap: a triangle from the axis point at Nodo1 to two rim points, skipped when
            // R1 is 0 or less because a pointed end needs no cap.
            if (R1 > 0)
            {
                _punto1.Y = Xp(R1, _theta);
                _punto1.Z = Yp(R1, _theta);
                _punto1.X = 0;
                _punto1 = Operations.MatrixPerVector3(Mloc2glb, _punto1);
                _theta += _dtheta;
                _punto2.Y = Xp(R1, _theta);
                _punto2.Z = Yp(R1, _theta);
                _punto2.X = 0;
                _punto2 = Operations.MatrixPerVector3(Mloc2glb, _punto2);
                _theta -= _dtheta;
                _punto3.Y = 0;
                _punto3.Z = 0;
                _punto3.X = 0;
                _punto3 = Operations.MatrixPerVector3(Mloc2glb, _punto3);

                // Passing the last corner twice makes Patch draw a triangle; the centre-first
                // order here runs opposite to the end cap's order, so the two caps wind in
                // opposite directions.
                Patch.Draw(_punto3, _punto2, _punto1, _punto1, Color);
                if (Border)
                {
                    // The border traces only the cap's rim edge, not the seams along the side.
                    Polyline.Draw(_punto1, _punto2, BorderColor, BorderThickness);
                }
            }

            if (R2 > 0)
            {
                _punto1.Y = Xp(R2, _theta);
                _punto1.Z = Yp(R2, _theta);
                _punto1.X = L;
                _punto1 = Operations.MatrixPerVector3(Mloc2glb, _punto1);
                _theta += _dtheta;
                _punto2.Y = Xp(R2, _theta);
                _punto2.Z = Yp(R2, _theta);
                _punto2.X = L;
                _punto2 = Operations.MatrixPerVector3(Mloc2glb, _punto2);
                _theta -= _dtheta;
                _punto3.Y = 0;
                _punto3.Z = 0;
                _punto3.X = L;
                _punto3 = Operations.MatrixPerVector3(Mloc2glb, _punto3);

                Patch.Draw(_punto1, _punto2, _punto3, _punto3, Color);
                if (Border)
                {
                    Polyline.Draw(_punto1, _punto2, BorderColor, BorderThickness);
                }
            }
            // This is the only net advance of the angle in each pass.
            _theta += _dtheta;
        }
    }
  /// <summary>
  /// Returns true at the first side or cap face that PickingEngine reports as hit, and faces after
  /// it are not tested. Distance holds whatever that call wrote. All side quads are tested first,
  /// then the caps, and a cap is tested only when its radius is above Rmin.
  /// </summary>
  public static bool RayIntersect(Ray ray, Vector3 Nodo1, Vector3 Nodo2, float R1, float R2, ref float? Distance, int Np = 6, float Rmin = 0)
    {
        try
        {
            float L = (Nodo2 - Nodo1).Length();
            Matrix Mloc2glb = Operations.GetLineRotationMatrixLocalToGlobal(Nodo1, Nodo2, 0);

            _dtheta = MathHelper.TwoPi / (Np + 1);
            _theta = 0;
    	   for (int i = 0; i <= Np; i++)
            {
                _punto1.Y = Xp(R1, _theta);
                _punto1.Z = Yp(R1, _theta);
                _punto1.X = 0;
                _punto1 = Operations.MatrixPerVector3(Mloc2glb, _punto1);
                _theta += _dtheta;
                _punto2.Y = Xp(R1, _theta);
                _punto2.Z = Yp(R1, _theta);
                _punto2.X = 0;
                _punto2 = Operations.MatrixPerVector3(Mloc2glb, _punto2);
                _punto3.Y = Xp(R2, _theta);
                _punto3.Z = Yp(R2, _theta);
                _punto3.X = L;
                _punto3 = Operations.MatrixPerVector3(Mloc2glb, _punto3);
                _theta -= _dtheta;
                _punto4.Y = Xp(R2, _theta);
                _punto4.Z = Yp(R2, _theta);
                _punto4.X = L;
                _punto4 = Operations.MatrixPerVector3(Mloc2glb, _punto4);

                if (PickingEngine.RayIntersectsPatch(ref ray, ref _punto1, ref _punto2, ref _punto3, ref _punto4, ref Distance))
                    return true;

                _theta += _dtheta;
            }

            // Restarts the sweep for the caps, because after the side loop the angle stands at 2π.
            _theta = 0;
            if (R1 > Rmin || R2 > Rmin)
            {
                for (int i = 0; i <= Np; i++)
                {
                    if (R1 > Rmin)
                    {
                        _punto1.Y = Xp(R1, _theta);
                        _punto1.Z = Yp(R1, _theta);
                        _punto1.X = 0;
                        _punto1 = Operations.MatrixPerVector3(Mloc2glb, _punto1);
                        _theta += _dtheta;
                        _punto2.Y = Xp(R1, _theta);
                        _punto2.Z = Yp(R1, _theta);
                        _punto2.X = 0;
                        _punto2 = Operations.MatrixPerVector3(Mloc2glb, _punto2);
                        _theta -= _dtheta;
                        _punto3.Y = 0;
                        _punto3.Z = 0;
                        _punto3.X = 0;
                        _punto3 = Operations.MatrixPerVector3(Mloc2glb, _punto3);

                        // The centre point is passed twice so the quad test covers the cap
                        // triangle.
                        if (PickingEngine.RayIntersectsPatch(ref ray, ref _punto1, ref _punto2, ref _punto3, ref _punto3, ref Distance))
                            return true;
                    }

                    if (R2 > Rmin)
                    {
                        _punto1.Y = Xp(R2, _theta);
                        _punto1.Z = Yp(R2, _theta);
                        _punto1.X = L;
                        _punto1 = Operations.MatrixPerVector3(Mloc2glb, _punto1);
                        _theta += _dtheta;
                        _punto2.Y = Xp(R2, _theta);
                        _punto2.Z = Yp(R2, _theta);
                        _punto2.X = L;
                        _punto2 = Operations.MatrixPerVector3(Mloc2glb, _punto2);
                        _theta -= _dtheta;
                        _punto3.Y = 0;
                        _punto3.Z = 0;
                        _punto3.X = L;
                        _punto3 = Operations.MatrixPerVector3(Mloc2glb, _punto3);


                        if (PickingEngine.RayIntersectsPatch(ref ray, ref _punto1, ref _punto2, ref _punto3, ref _punto3, ref Distance))
                            return true;
                    }
                    _theta += _dtheta;
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception is logged, and the method falls through to report no hit.
            Logger.Log(ex, "Error in XNALibrary.Geometry.Cone.RayIntersect");
        }
        return false;
    }
}
