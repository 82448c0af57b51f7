/*
 * Computes the fiber's centre of mass G, in world coordinates, from its quadrilateral shape. The
 * shape is set up in a local plane whose origin is the midpoint of nodes 0 and 1, with x along
 * ReferenceSystem.e1 and y along e2. Four corners are built from Length, Cos and Sin, and
 * shoelace-style first-moment sums scaled by Thickness are divided by GetVolume to give a local
 * offset. That offset is mapped back through e1 and e2 and stored in G. Length, Cos, Sin,
 * Thickness and ReferenceSystem must already hold this fiber's values when ComputeG runs, and G is
 * the only field it writes.
 */
namespace Objects
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Loads;
    using Microsoft.Xna.Framework;


    public partial class Fiber : ComputationalElement
    {
        #region Private Methods

        #region Computational procedures

        /// <summary>
        /// Nodifiber must contain keys 0 and 1, because only those two nodes are read, through the
        /// SortedList key indexer, and a missing key throws KeyNotFoundException. The method
        /// returns nothing: the result is written to G, so any caller reading G has to call this
        /// first.
        /// </summary>
        private void ComputeG(SortedList<int, Node> Nodifiber)
        {// to compute G as the geometric center
            Fiber fiber = this;
            // X and Y hold the four corners in the local plane, indexed 0 to 3 in edge order
            // 0→1→2→3→0. When Sin[0] and Sin[1] are positive, corners 2 and 3 lie above the base
            // and this order runs counterclockwise, which gives the moment sums below a positive
            // sign.
            double[] X = new double[4];
            double[] Y = new double[4];
            // Corners 0 and 1 sit on the local x axis, symmetric about the origin, so the base
            // edge has length Length[0] and its midpoint is the local origin that the node
            // midpoint stands for in the last step.
            X[0] = -fiber.Length[0] / 2;
            Y[0] = 0;
            X[1] = fiber.Length[0] / 2;
            Y[1] = 0;
            // Corner 2 starts at corner 1 and steps back toward corner 0 by Length[1], using
            // Cos[1]/Sin[1]. Corner 3 starts at corner 0 and steps forward by Length[3], using
            // Cos[0]/Sin[0]. Example: Length[0]=2, Length[1]=Length[3]=1, with both cosines 0 and
            // sines 1, gives corners (-1,0), (1,0), (1,1) and (-1,1), a 2 by 1 rectangle.
            X[2] = fiber.Length[0] / 2 - fiber.Length[1] * fiber.Cos[1];
            Y[2] = fiber.Length[1] * fiber.Sin[1];
            X[3] = -fiber.Length[0] / 2 + fiber.Length[3] * fiber.Cos[0];
            Y[3] = fiber.Length[3] * fiber.Sin[0];
            // V is the divisor for both offsets. If it is zero, double division does not throw; it
            // yields infinity or NaN, and that value flows into G.
            double V = fiber.GetVolume();
            // The coefficients of each monomial add up either to ±1/6 (1/12+1/24+1/36+1/72 =
            // 12/72) or to zero (a 1/72 against a 1/72, or a 1/36 against two 1/72). Net K1 is
            // Thickness/6 times the sum over edges i→i+1 of (x_i+x_{i+1})(x_i·y_{i+1} −
            // x_{i+1}·y_i), which is Thickness times the polygon's first moment of x. Reversing
            // the corner order flips its sign, and editing one term breaks the cancellation.
            double K1 = -fiber.Thickness * X[0] * X[1] * Y[0] / 12.0 - fiber.Thickness * X[0] * X[1] * Y[0] / 24.0 - fiber.Thickness * X[0] * X[1] * Y[0] / 72.0 - fiber.Thickness * X[0] * X[1] * Y[0] / 36.0 - fiber.Thickness * Math.Pow(X[1], 2.0) * Y[0] / 24.0 - fiber.Thickness * Math.Pow(X[1], 2.0) * Y[0] / 12.0 - fiber.Thickness * Math.Pow(X[1], 2.0) * Y[0] / 36.0 - fiber.Thickness * Math.Pow(X[1], 2.0) * Y[0] / 72.0 + fiber.Thickness * X[0] * X[2] * Y[0] / 72.0 - fiber.Thickness * X[0] * X[2] * Y[0] / 72.0 + fiber.Thickness * X[1] * X[2] * Y[0] / 36.0 - fiber.Thickness * X[1] * X[2] * Y[0] / 72.0 - fiber.Thickness * X[1] * X[2] * Y[0] / 72.0 + fiber.Thickness * Math.Pow(X[2], 2.0) * Y[0] / 72.0 - fiber.Thickness * Math.Pow(X[2], 2.0) * Y[0] / 72.0 + fiber.Thickness * X[0] * X[3] * Y[0] / 12.0 + fiber.Thickness * X[0] * X[3] * Y[0] / 36.0 + fiber.Thickness * X[0] * X[3] * Y[0] / 72.0 + fiber.Thickness * X[0] * X[3] * Y[0] / 24.0 + fiber.Thickness * X[1] * X[3] * Y[0] / 72.0 - fiber.Thickness * X[1] * X[3] * Y[0] / 72.0 + fiber.Thickness * X[2] * X[3] * Y[0] / 72.0 + fiber.Thickness * X[2] * X[3] * Y[0] / 72.0 - fiber.Thickness * X[2] * X[3] * Y[0] / 36.0 + fiber.Thickness * Math.Pow(X[3], 2.0) * Y[0] / 24.0 + fiber.Thickness * Math.Pow(X[3], 2.0) * Y[0] / 72.0 + fiber.Thickness * Math.Pow(X[3], 2.0) * Y[0] / 36.0 + fiber.Thickness * Math.Pow(X[3], 2.0) * Y[0] / 12.0 + fiber.Thickness * Math.Pow(X[0], 2.0) * Y[1] / 12.0 + fiber.Thickness * Math.Pow(X[0], 2.0) * Y[1] / 24.0 + fiber.Thickness * Math.Pow(X[0], 2.0) * Y[1] / 72.0 + fiber.Thickness * Math.Pow(X[0], 2.0) * Y[1] / 36.0 + fiber.Thickness * X[0] * X[1] * Y[1] / 24.0 + fiber.Thickness * X[0] * X[1] * Y[1] / 12.0 + fiber.Thickness * X[0] * X[1] * Y[1] / 36.0 + fiber.Thickness * X[0] * X[1] * Y[1] / 72.0 - fiber.Thickness * X[0] * X[2] * Y[1] / 72.0 + fiber.Thickness * X[0] * X[2] * Y[1] / 72.0 - fiber.Thickness * X[1] * X[2] * Y[1] / 36.0 - fiber.Thickness * X[1] * X[2] * Y[1] / 12.0 - fiber.Thickness * X[1] * X[2] * Y[1] / 24.0 - fiber.Thickness * X[1] * X[2] * Y[1] / 72.0 - fiber.Thickness * Math.Pow(X[2], 2.0) * Y[1] / 72.0 - fiber.Thickness * Math.Pow(X[2], 2.0) * Y[1] / 24.0 - fiber.Thickness * Math.Pow(X[2], 2.0) * Y[1] / 12.0 - fiber.Thickness * Math.Pow(X[2], 2.0) * Y[1] / 36.0 - fiber.Thickness * X[0] * X[3] * Y[1] / 36.0 + fiber.Thickness * X[0] * X[3] * Y[1] / 72.0 + fiber.Thickness * X[0] * X[3] * Y[1] / 72.0 - fiber.Thickness * X[1] * X[3] * Y[1] / 72.0 + fiber.Thickness * X[1] * X[3] * Y[1] / 72.0 - fiber.Thickness * X[2] * X[3] * Y[1] / 72.0 + fiber.Thickness * X[2] * X[3] * Y[1] / 36.0 - fiber.Thickness * X[2] * X[3] * Y[1] / 72.0 - fiber.Thickness * Math.Pow(X[3], 2.0) * Y[1] / 72.0 + fiber.Thickness * Math.Pow(X[3], 2.0) * Y[1] / 72.0 - fiber.Thickness * Math.Pow(X[0], 2.0) * Y[2] / 72.0 + fiber.Thickness * Math.Pow(X[0], 2.0) * Y[2] / 72.0 + fiber.Thickness * X[0] * X[1] * Y[2] / 72.0 - fiber.Thickness * X[0] * X[1] * Y[2] / 36.0 + fiber.Thickness * X[0] * X[1] * Y[2] / 72.0 + fiber.Thickness * Math.Pow(X[1], 2.0) * Y[2] / 36.0 + fiber.Thickness * Math.Pow(X[1], 2.0) * Y[2] / 12.0 + fiber.Thickness * Math.Pow(X[1], 2.0) * Y[2] / 24.0 + fiber.Thickness * Math.Pow(X[1], 2.0) * Y[2] / 72.0 - fiber.Thickness * X[0] * X[2] * Y[2] / 72.0 + fiber.Thickness * X[0] * X[2] * Y[2] / 72.0 + fiber.Thickness * X[1] * X[2] * Y[2] / 72.0 + fiber.Thickness * X[1] * X[2] * Y[2] / 24.0 + fiber.Thickness * X[1] * X[2] * Y[2] / 12.0 + fiber.Thickness * X[1] * X[2] * Y[2] / 36.0 - fiber.Thickness * X[0] * X[3] * Y[2] / 72.0 - fiber.Thickness * X[0] * X[3] * Y[2] / 72.0 + fiber.Thickness * X[0] * X[3] * Y[2] / 36.0 - fiber.Thickness * X[1] * X[3] * Y[2] / 72.0 + fiber.Thickness * X[1] * X[3] * Y[2] / 72.0 - fiber.Thickness * X[2] * X[3] * Y[2] / 72.0 - fiber.Thickness * X[2] * X[3] * Y[2] / 36.0 - fiber.Thickness * X[2] * X[3] * Y[2] / 12.0 - fiber.Thickness * X[2] * X[3] * Y[2] / 24.0 - fiber.Thickness * Math.Pow(X[3], 2.0) * Y[2] / 36.0 - fiber.Thickness * Math.Pow(X[3], 2.0) * Y[2] / 72.0 - fiber.Thickness * Math.Pow(X[3], 2.0) * Y[2] / 24.0 - fiber.Thickness * Math.Pow(X[3], 2.0) * Y[2] / 12.0 - fiber.Thickness * Math.Pow(X[0], 2.0) * Y[3] / 12.0 - fiber.Thickness * Math.Pow(X[0], 2.0) * Y[3] / 36.0 - fiber.Thickness * Math.Pow(X[0], 2.0) * Y[3] / 72.0 - fiber.Thickness * Math.Pow(X[0], 2.0) * Y[3] / 24.0 + fiber.Thickness * X[0] * X[1] * Y[3] / 36.0 - fiber.Thickness * X[0] * X[1] * Y[3] / 72.0 - fiber.Thickness * X[0] * X[1] * Y[3] / 72.0 + fiber.Thickness * Math.Pow(X[1], 2.0) * Y[3] / 72.0 - fiber.Thickness * Math.Pow(X[1], 2.0) * Y[3] / 72.0 + fiber.Thickness * X[0] * X[2] * Y[3] / 72.0 - fiber.Thickness * X[0] * X[2] * Y[3] / 72.0 + fiber.Thickness * X[1] * X[2] * Y[3] / 72.0 + fiber.Thickness * X[1] * X[2] * Y[3] / 72.0 - fiber.Thickness * X[1] * X[2] * Y[3] / 36.0 + fiber.Thickness * Math.Pow(X[2], 2.0) * Y[3] / 72.0 + fiber.Thickness * Math.Pow(X[2], 2.0) * Y[3] / 36.0 + fiber.Thickness * Math.Pow(X[2], 2.0) * Y[3] / 12.0 + fiber.Thickness * Math.Pow(X[2], 2.0) * Y[3] / 24.0 - fiber.Thickness * X[0] * X[3] * Y[3] / 24.0 - fiber.Thickness * X[0] * X[3] * Y[3] / 72.0 - fiber.Thickness * X[0] * X[3] * Y[3] / 36.0 - fiber.Thickness * X[0] * X[3] * Y[3] / 12.0 + fiber.Thickness * X[1] * X[3] * Y[3] / 72.0 - fiber.Thickness * X[1] * X[3] * Y[3] / 72.0 + fiber.Thickness * X[2] * X[3] * Y[3] / 36.0 + fiber.Thickness * X[2] * X[3] * Y[3] / 72.0 + fiber.Thickness * X[2] * X[3] * Y[3] / 24.0 + fiber.Thickness * X[2] * X[3] * Y[3] / 12.0;
            // Q follows the same pattern with y in place of x: Thickness/6 times the sum of
            // (y_i+y_{i+1})(x_i·y_{i+1} − x_{i+1}·y_i). For the 2 by 1 rectangle the edge terms
            // are 0, 1, 4 and 1, so the sum is 6 and Q = Thickness. K1 is 0 there because the
            // shape is symmetric about the y axis.
            double Q = -fiber.Thickness * X[1] * Math.Pow(Y[0], 2.0) / 12.0 - fiber.Thickness * X[1] * Math.Pow(Y[0], 2.0) / 24.0 - fiber.Thickness * X[1] * Math.Pow(Y[0], 2.0) / 72.0 - fiber.Thickness * X[1] * Math.Pow(Y[0], 2.0) / 36.0 + fiber.Thickness * X[2] * Math.Pow(Y[0], 2.0) / 72.0 - fiber.Thickness * X[2] * Math.Pow(Y[0], 2.0) / 72.0 + fiber.Thickness * X[3] * Math.Pow(Y[0], 2.0) / 12.0 + fiber.Thickness * X[3] * Math.Pow(Y[0], 2.0) / 36.0 + fiber.Thickness * X[3] * Math.Pow(Y[0], 2.0) / 72.0 + fiber.Thickness * X[3] * Math.Pow(Y[0], 2.0) / 24.0 + fiber.Thickness * X[0] * Y[0] * Y[1] / 12.0 + fiber.Thickness * X[0] * Y[0] * Y[1] / 24.0 + fiber.Thickness * X[0] * Y[0] * Y[1] / 72.0 + fiber.Thickness * X[0] * Y[0] * Y[1] / 36.0 - fiber.Thickness * X[1] * Y[0] * Y[1] / 24.0 - fiber.Thickness * X[1] * Y[0] * Y[1] / 12.0 - fiber.Thickness * X[1] * Y[0] * Y[1] / 36.0 - fiber.Thickness * X[1] * Y[0] * Y[1] / 72.0 - fiber.Thickness * X[2] * Y[0] * Y[1] / 72.0 + fiber.Thickness * X[2] * Y[0] * Y[1] / 36.0 - fiber.Thickness * X[2] * Y[0] * Y[1] / 72.0 - fiber.Thickness * X[3] * Y[0] * Y[1] / 36.0 + fiber.Thickness * X[3] * Y[0] * Y[1] / 72.0 + fiber.Thickness * X[3] * Y[0] * Y[1] / 72.0 + fiber.Thickness * X[0] * Math.Pow(Y[1], 2.0) / 24.0 + fiber.Thickness * X[0] * Math.Pow(Y[1], 2.0) / 12.0 + fiber.Thickness * X[0] * Math.Pow(Y[1], 2.0) / 36.0 + fiber.Thickness * X[0] * Math.Pow(Y[1], 2.0) / 72.0 - fiber.Thickness * X[2] * Math.Pow(Y[1], 2.0) / 36.0 - fiber.Thickness * X[2] * Math.Pow(Y[1], 2.0) / 12.0 - fiber.Thickness * X[2] * Math.Pow(Y[1], 2.0) / 24.0 - fiber.Thickness * X[2] * Math.Pow(Y[1], 2.0) / 72.0 - fiber.Thickness * X[3] * Math.Pow(Y[1], 2.0) / 72.0 + fiber.Thickness * X[3] * Math.Pow(Y[1], 2.0) / 72.0 - fiber.Thickness * X[0] * Y[0] * Y[2] / 72.0 + fiber.Thickness * X[0] * Y[0] * Y[2] / 72.0 + fiber.Thickness * X[1] * Y[0] * Y[2] / 72.0 - fiber.Thickness * X[1] * Y[0] * Y[2] / 72.0 + fiber.Thickness * X[2] * Y[0] * Y[2] / 72.0 - fiber.Thickness * X[2] * Y[0] * Y[2] / 72.0 - fiber.Thickness * X[3] * Y[0] * Y[2] / 72.0 + fiber.Thickness * X[3] * Y[0] * Y[2] / 72.0 - fiber.Thickness * X[0] * Y[1] * Y[2] / 36.0 + fiber.Thickness * X[0] * Y[1] * Y[2] / 72.0 + fiber.Thickness * X[0] * Y[1] * Y[2] / 72.0 + fiber.Thickness * X[1] * Y[1] * Y[2] / 36.0 + fiber.Thickness * X[1] * Y[1] * Y[2] / 12.0 + fiber.Thickness * X[1] * Y[1] * Y[2] / 24.0 + fiber.Thickness * X[1] * Y[1] * Y[2] / 72.0 - fiber.Thickness * X[2] * Y[1] * Y[2] / 72.0 - fiber.Thickness * X[2] * Y[1] * Y[2] / 24.0 - fiber.Thickness * X[2] * Y[1] * Y[2] / 12.0 - fiber.Thickness * X[2] * Y[1] * Y[2] / 36.0 - fiber.Thickness * X[3] * Y[1] * Y[2] / 72.0 - fiber.Thickness * X[3] * Y[1] * Y[2] / 72.0 + fiber.Thickness * X[3] * Y[1] * Y[2] / 36.0 - fiber.Thickness * X[0] * Math.Pow(Y[2], 2.0) / 72.0 + fiber.Thickness * X[0] * Math.Pow(Y[2], 2.0) / 72.0 + fiber.Thickness * X[1] * Math.Pow(Y[2], 2.0) / 72.0 + fiber.Thickness * X[1] * Math.Pow(Y[2], 2.0) / 24.0 + fiber.Thickness * X[1] * Math.Pow(Y[2], 2.0) / 12.0 + fiber.Thickness * X[1] * Math.Pow(Y[2], 2.0) / 36.0 - fiber.Thickness * X[3] * Math.Pow(Y[2], 2.0) / 72.0 - fiber.Thickness * X[3] * Math.Pow(Y[2], 2.0) / 36.0 - fiber.Thickness * X[3] * Math.Pow(Y[2], 2.0) / 12.0 - fiber.Thickness * X[3] * Math.Pow(Y[2], 2.0) / 24.0 - fiber.Thickness * X[0] * Y[0] * Y[3] / 12.0 - fiber.Thickness * X[0] * Y[0] * Y[3] / 36.0 - fiber.Thickness * X[0] * Y[0] * Y[3] / 72.0 - fiber.Thickness * X[0] * Y[0] * Y[3] / 24.0 + fiber.Thickness * X[1] * Y[0] * Y[3] / 36.0 - fiber.Thickness * X[1] * Y[0] * Y[3] / 72.0 - fiber.Thickness * X[1] * Y[0] * Y[3] / 72.0 + fiber.Thickness * X[2] * Y[0] * Y[3] / 72.0 + fiber.Thickness * X[2] * Y[0] * Y[3] / 72.0 - fiber.Thickness * X[2] * Y[0] * Y[3] / 36.0 + fiber.Thickness * X[3] * Y[0] * Y[3] / 24.0 + fiber.Thickness * X[3] * Y[0] * Y[3] / 72.0 + fiber.Thickness * X[3] * Y[0] * Y[3] / 36.0 + fiber.Thickness * X[3] * Y[0] * Y[3] / 12.0 - fiber.Thickness * X[0] * Y[1] * Y[3] / 72.0 + fiber.Thickness * X[0] * Y[1] * Y[3] / 72.0 + fiber.Thickness * X[1] * Y[1] * Y[3] / 72.0 - fiber.Thickness * X[1] * Y[1] * Y[3] / 72.0 + fiber.Thickness * X[2] * Y[1] * Y[3] / 72.0 - fiber.Thickness * X[2] * Y[1] * Y[3] / 72.0 - fiber.Thickness * X[3] * Y[1] * Y[3] / 72.0 + fiber.Thickness * X[3] * Y[1] * Y[3] / 72.0 - fiber.Thickness * X[0] * Y[2] * Y[3] / 72.0 - fiber.Thickness * X[0] * Y[2] * Y[3] / 72.0 + fiber.Thickness * X[0] * Y[2] * Y[3] / 36.0 + fiber.Thickness * X[1] * Y[2] * Y[3] / 72.0 - fiber.Thickness * X[1] * Y[2] * Y[3] / 36.0 + fiber.Thickness * X[1] * Y[2] * Y[3] / 72.0 + fiber.Thickness * X[2] * Y[2] * Y[3] / 72.0 + fiber.Thickness * X[2] * Y[2] * Y[3] / 36.0 + fiber.Thickness * X[2] * Y[2] * Y[3] / 12.0 + fiber.Thickness * X[2] * Y[2] * Y[3] / 24.0 - fiber.Thickness * X[3] * Y[2] * Y[3] / 36.0 - fiber.Thickness * X[3] * Y[2] * Y[3] / 72.0 - fiber.Thickness * X[3] * Y[2] * Y[3] / 24.0 - fiber.Thickness * X[3] * Y[2] * Y[3] / 12.0 - fiber.Thickness * X[0] * Math.Pow(Y[3], 2.0) / 24.0 - fiber.Thickness * X[0] * Math.Pow(Y[3], 2.0) / 72.0 - fiber.Thickness * X[0] * Math.Pow(Y[3], 2.0) / 36.0 - fiber.Thickness * X[0] * Math.Pow(Y[3], 2.0) / 12.0 + fiber.Thickness * X[1] * Math.Pow(Y[3], 2.0) / 72.0 - fiber.Thickness * X[1] * Math.Pow(Y[3], 2.0) / 72.0 + fiber.Thickness * X[2] * Math.Pow(Y[3], 2.0) / 36.0 + fiber.Thickness * X[2] * Math.Pow(Y[3], 2.0) / 72.0 + fiber.Thickness * X[2] * Math.Pow(Y[3], 2.0) / 24.0 + fiber.Thickness * X[2] * Math.Pow(Y[3], 2.0) / 12.0;
            // KG and QG are the moments divided by V, giving the centroid's local x and y when V
            // equals Thickness times the quadrilateral's area. In the rectangle example the area
            // is 2, so KG = 0 and QG = Thickness / (2·Thickness) = 0.5, which puts the centroid
            // half way up the rectangle.
            double KG = K1 / V;
            double QG = Q / V;

            // Each world component is the node 0/1 midpoint plus KG along e1 and QG along e2, the
            // same local frame the corners were built in. The sum is formed in double and narrowed
            // to float for XNA's Vector3, so G carries float precision. In the rectangle example,
            // G sits 0.5 along e2 from the midpoint of nodes 0 and 1.
            fiber.G = new Vector3((float)((Nodifiber[0].X + Nodifiber[1].X) / 2f + KG * fiber.ReferenceSystem.e1.X + QG * fiber.ReferenceSystem.e2.X), (float)((Nodifiber[0].Y + Nodifiber[1].Y) / 2f + KG * fiber.ReferenceSystem.e1.Y + QG * fiber.ReferenceSystem.e2.Y), (float)((Nodifiber[0].Z + Nodifiber[1].Z) / 2f + KG * fiber.ReferenceSystem.e1.Z + QG * fiber.ReferenceSystem.e2.Z));
            X = null;
            Y = null;
        }

        #endregion Computational procedures

        #endregion Private Methods
    }



}
