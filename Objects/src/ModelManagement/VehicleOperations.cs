/*
 * Computes vertical stress under a point load as 1.5·P/π·z³/R⁵, the Boussinesq form 3Pz³/(2πR⁵),
 * from the load point and a lower target point.
 */
using System;

namespace ModelManagement
{
    public static class VehicleOperations
    {

        #region Sigma_Z

        private static float GetSigmaZ(float P, Microsoft.Xna.Framework.Vector3 pointLoad, Microsoft.Xna.Framework.Vector3 point)
        {
            //pointLoad: end 2 of elemenet
            float z = pointLoad.Z - point.Z;
            // A negative depth is only logged and still used; the cubed z then makes the result
            // negative.
            if (z < 0)
            {
                EventLoggerAndDebug.Logger.Log("Error in GetSigmaZ(): z<0", EventLoggerAndDebug.DebugLevel.Error);
            }
            float R = (point - (pointLoad)).Length();
            return GetSigmaZ(P, z, R);
        }

        private static float GetSigmaZ(float P, float z, float R)
        {
            // With P=10, z=1, R=1 this gives 15/π ≈ 4.77.
            return (1.5f * P / (float)System.Math.PI * (z * z * z) / (R * R * R * R * R));
        }



        #endregion Sigma_Z



    }
}
