/*
 * Draws a sphere of radius R around Centro as a grid of quadrilateral patches, with Nz + 1
 * latitude bands from -pi/2 to pi/2 and Np + 1 longitude steps per band. Draw stores R in the
 * shared field _r, which Xp, Yp and Zp read to turn a longitude T and latitude F into a point, so
 * those helpers depend on Draw setting it first. Each patch's four corners are mapped through a
 * matrix built from Centro and passed to Patch.Draw, and any exception ends drawing silently.
 */
using Microsoft.Xna.Framework;
using System;
using UtilityLibrary.Matematics;

namespace XNALibrary.Geometry
{
    public static class Sphere
    {
        private const float pi = Operations.PI;
        private static float _r;
        private static float Xp(float T, float F)
        {
            return _r * Operations.Cos(F,6) * Operations.Cos(T,6);
        }
        private static float Yp(float T, float F)
        {
            return _r * Operations.Cos(F,6) * Operations.Sin(T,6);
        }
        private static float Zp(float F)
        {
            return  _r * Operations.Sin(F,6);
        }
        public static void Draw(float R, int Nz, int Np, Vector3 Centro,Color Color)
        {
            Vector3 P1 = new Vector3();
            Vector3 P2 = new Vector3();
            Vector3 P3 = new Vector3();
            Vector3 P4 = new Vector3();
            _r = R;
            try
            {

                float FIp, Ang, da, df;
                Matrix Rt;

                Rt = Operations.MatriceRotoTraslazioneDeformazione(0, 0, 0, Centro.X, Centro.Y, Centro.Z, 1f, 1f, 1f);
               
                // With Nz = 1, df = pi/2 and FIp starts at -pi, so the first band spans -pi/2 to 0
                // and the second 0 to pi/2.
                df = pi / (Nz + 1.0f);
                // With Np = 3, da = pi/2, giving four patches around each band.
                da = 2 * pi / (Np + 1.0f);
                FIp = -pi/2 - df;
               

                for (int nz = 0; nz <= Nz; nz++)
                {
                    FIp = FIp + df;
                    Ang = 0;
 
                    for (int ri = 0; ri <= Np; ri++)
                    {
                        // Corners run P1 (Ang, FIp), P2 (Ang + da, FIp), P3 (Ang + da, FIp + df),
                        // P4 (Ang, FIp + df), walking the quad in order.
                        P1.X = Xp(Ang, FIp); P1.Y = Yp(Ang, FIp); P1.Z = Zp(FIp);
                        P1 = Operations.Vector3PerMatrix(P1, Rt);
                         
                        Ang = Ang + da;
                        P2.X = Xp(Ang, FIp); P2.Y = Yp(Ang, FIp); P2.Z = Zp(FIp);
                        P2 = Operations.Vector3PerMatrix(P2, Rt);
                        

                        FIp = FIp + df;
                        P3.X = Xp(Ang, FIp); P3.Y = Yp(Ang, FIp); P3.Z = Zp(FIp);
                        P3 = Operations.Vector3PerMatrix(P3, Rt);
                       

                        Ang = Ang - da;
                        P4.X = Xp(Ang, FIp); P4.Y = Yp(Ang, FIp); P4.Z = Zp(FIp);
                        P4 = Operations.Vector3PerMatrix(P4, Rt);
                       
                        Patch.Draw(P1,P2,P3,P4, Color,1.0f);

                        // Undo the latitude step and leave Ang advanced by da, so the next patch
                        // starts at the current patch's right edge within the same band.
                        FIp = FIp - df;
                        Ang = Ang + da;
                    }
                   
                }

                
            }
            catch (Exception)
            {
            }
        }
    }
}
