/*
 * Turns an index among NSections Gauss–Lobatto nodes into a position along a length L.
 * GetAbscissaGaussLobatto takes the reference node on [-1, 1] from hard-coded tables for 2 to 20
 * nodes. Above 20 it gets the node from GaussLobattoPoint, which runs Newton iteration on values
 * from Legendre. GaussLobattoRif then maps the node linearly onto [0, L]. In the tables the nodes
 * rise with the index, start at -1 and end at 1, and come in ± pairs, so one-based nodes i and
 * NSections+1-i sum to L. This is one part of the partial class Operations.
 */
using System;

using Microsoft.Xna.Framework;

using System.Windows;

namespace UtilityLibrary.Matematics
{
    public static partial class Operations
    {
        public static float g = 980.6f;

        /// <summary>
        /// Takes a zero-based index i and returns that node's position on [0, L]. An NSections
        /// below 2, or an i outside 0..NSections-1, matches no branch and returns 0.0. That is also
        /// the position of the first node, so the result alone does not show which case occurred.
        /// Example: NSections = 3, i = 1 and L = 8 select node 0.0 and return 4.
        /// </summary>
        private static double GetAbscissaGaussLobatto(int i, int NSections, double L)
        {
            double xGLNode = 0.0;

            // Switches to the one-based numbering that every branch below uses. A caller's i = 0
            // therefore hits the "i == 1" case, the -1.0 endpoint, which maps to 0.
            i += 1;

            if (NSections == 2)
            {
                // With two nodes only the endpoints -1 and 1 are left, so the result is 0 for i =
                // 0 and L for i = 1.
                if (i == 1)
                {
                    xGLNode = GaussLobattoRif(L, -1.0);
                }
                else if (i == 2)
                {
                    xGLNode = GaussLobattoRif(L, 1);
                }
            }
            else if (NSections == 3)
            {
                // Three nodes: both endpoints and the centre 0.0, which maps to L / 2, for example
                // 4 when L = 8.
                if (i == 1)
                {
                    xGLNode = GaussLobattoRif(L, -1);
                }
                else if (i == 2)
                {
                    xGLNode = GaussLobattoRif(L, 0.0);
                }
                else if (i == 3)
                {
                    xGLNode = GaussLobattoRif(L, 1.0);
                }
            }
            else if (NSections == 4)
            {
                // Interior Gauss–Lobatto nodes for N points are the roots of the derivative of the
                // Legendre polynomial P_(N-1). Here N = 4 and the pair is ±0.4472136. With L = 10,
                // i = 1 (zero-based) gives 5 × (1 − 0.4472136) = 2.763932 and i = 2 gives
                // 7.236068, and the two sum to 10.
                if (i == 1)
                {
                    xGLNode = GaussLobattoRif(L, -1.0);
                }
                else if (i == 2)
                {
                    xGLNode = GaussLobattoRif(L, -0.4472136);
                }
                else if (i == 3)
                {
                    xGLNode = GaussLobattoRif(L, 0.4472136);
                }
                else if (i == 4)
                {
                    xGLNode = GaussLobattoRif(L, 1.0);
                }
            }
            else if (NSections == 5)
            {
                // Five nodes. An odd count puts 0.0 in the middle, here at i == 3. With L = 1 the
                // second node gives 0.5 × (1 − 0.65465367) = 0.172673165, and the fourth gives
                // 0.827326835.
                if (i == 1)
                {
                    xGLNode = GaussLobattoRif(L, -1.0);
                }
                else if (i == 2)
                {
                    xGLNode = GaussLobattoRif(L, -0.65465367);
                }
                else if (i == 3)
                {
                    xGLNode = GaussLobattoRif(L, 0.0);
                }
                else if (i == 4)
                {
                    xGLNode = GaussLobattoRif(L, 0.65465367);
                }
                else if (i == 5)
                {
                    xGLNode = GaussLobattoRif(L, 1.0);
                }
            }
            else if (NSections == 6)
            {
                // With L = 2 the mapping reduces to 1 + x. The six positions are then 0,
                // 0.23494468, 0.71476848, 1.28523152, 1.76505532 and 2.
                if (i == 1)
                {
                    xGLNode = GaussLobattoRif(L, -1.0);
                }
                else if (i == 2)
                {
                    xGLNode = GaussLobattoRif(L, -0.76505532);
                }
                else if (i == 3)
                {
                    xGLNode = GaussLobattoRif(L, -0.28523152);
                }
                else if (i == 4)
                {
                    xGLNode = GaussLobattoRif(L, 0.28523152);
                }
                else if (i == 5)
                {
                    xGLNode = GaussLobattoRif(L, 0.76505532);
                }
                else if (i == 6)
                {
                    xGLNode = GaussLobattoRif(L, 1.0);
                }
            }
            else if (NSections == 7)
            {
                // Seven nodes, with the centre at i == 4. With L = 10 the second node gives 5 × (1
                // − 0.8302239) = 0.8488805, and the sixth gives 9.1511195.
                if (i == 1)
                {
                    xGLNode = GaussLobattoRif(L, -1.0);
                }
                else if (i == 2)
                {
                    xGLNode = GaussLobattoRif(L, -0.8302239);
                }
                else if (i == 3)
                {
                    xGLNode = GaussLobattoRif(L, -0.46884879);
                }
                else if (i == 4)
                {
                    xGLNode = GaussLobattoRif(L, 0.0);
                }
                else if (i == 5)
                {
                    xGLNode = GaussLobattoRif(L, 0.46884879);
                }
                else if (i == 6)
                {
                    xGLNode = GaussLobattoRif(L, 0.8302239);
                }
                else if (i == 7)
                {
                    xGLNode = GaussLobattoRif(L, 1.0);
                }
            }
            else if (NSections == 8)
            {
                // Eight nodes, so no node sits at 0. With L = 1 the fourth node gives 0.5 × (1 −
                // 0.20929922) = 0.39535039 and the fifth gives 0.60464961, one on each side of the
                // midpoint.
                if (i == 1)
                {
                    xGLNode = GaussLobattoRif(L, -1.0);
                }
                else if (i == 2)
                {
                    xGLNode = GaussLobattoRif(L, -0.87174015);
                }
                else if (i == 3)
                {
                    xGLNode = GaussLobattoRif(L, -0.59170018);
                }
                else if (i == 4)
                {
                    xGLNode = GaussLobattoRif(L, -0.20929922);
                }
                else if (i == 5)
                {
                    xGLNode = GaussLobattoRif(L, 0.20929922);
                }
                else if (i == 6)
                {
                    xGLNode = GaussLobattoRif(L, 0.59170018);
                }
                else if (i == 7)
                {
                    xGLNode = GaussLobattoRif(L, 0.87174015);
                }
                else if (i == 8)
                {
                    xGLNode = GaussLobattoRif(L, 1.0);
                }
            }
            else if (NSections == 9)
            {
                // From nine nodes on the constants carry ten decimals, while the smaller tables
                // carry up to eight. The centre is at i == 5. With L = 10 the second node gives 5
                // × 0.1002420046 = 0.501210023.
                if (i == 1)
                {
                    xGLNode = GaussLobattoRif(L, -1.0);
                }
                else if (i == 2)
                {
                    xGLNode = GaussLobattoRif(L, -0.8997579954);
                }
                else if (i == 3)
                {
                    xGLNode = GaussLobattoRif(L, -0.6771862795);
                }
                else if (i == 4)
                {
                    xGLNode = GaussLobattoRif(L, -0.3631174638);
                }
                else if (i == 5)
                {
                    xGLNode = GaussLobattoRif(L, 0.0);
                }
                else if (i == 6)
                {
                    xGLNode = GaussLobattoRif(L, 0.3631174638);
                }
                else if (i == 7)
                {
                    xGLNode = GaussLobattoRif(L, 0.6771862795);
                }
                else if (i == 8)
                {
                    xGLNode = GaussLobattoRif(L, 0.8997579954);
                }
                else if (i == 9)
                {
                    xGLNode = GaussLobattoRif(L, 1.0);
                }
            }
            else if (NSections == 10)
            {
                // Ten nodes. With L = 100 the second node gives 50 × (1 − 0.9195339082) =
                // 4.02330459, and the ninth gives 95.97669541.
                if (i == 1)
                {
                    xGLNode = GaussLobattoRif(L, -1.0);
                }
                else if (i == 2)
                {
                    xGLNode = GaussLobattoRif(L, -0.9195339082);
                }
                else if (i == 3)
                {
                    xGLNode = GaussLobattoRif(L, -0.7387738651);
                }
                else if (i == 4)
                {
                    xGLNode = GaussLobattoRif(L, -0.4779249498);
                }
                else if (i == 5)
                {
                    xGLNode = GaussLobattoRif(L, -0.1652789577);
                }
                else if (i == 6)
                {
                    xGLNode = GaussLobattoRif(L, 0.1652789577);
                }
                else if (i == 7)
                {
                    xGLNode = GaussLobattoRif(L, 0.4779249498);
                }
                else if (i == 8)
                {
                    xGLNode = GaussLobattoRif(L, 0.7387738651);
                }
                else if (i == 9)
                {
                    xGLNode = GaussLobattoRif(L, 0.9195339082);
                }
                else if (i == 10)
                {
                    xGLNode = GaussLobattoRif(L, 1.0);
                }
            }
            else if (NSections == 11)
            {
                // Eleven nodes, with the centre at i == 6. With L = 4 the fifth node gives 2 × (1
                // − 0.2957581356) = 1.4084837288, and the seventh gives 2.5915162712.
                if (i == 1)
                {
                    xGLNode = GaussLobattoRif(L, -1.0);
                }
                else if (i == 2)
                {
                    xGLNode = GaussLobattoRif(L, -0.9340014304);
                }
                else if (i == 3)
                {
                    xGLNode = GaussLobattoRif(L, -0.7844834736);
                }
                else if (i == 4)
                {
                    xGLNode = GaussLobattoRif(L, -0.5652353269);
                }
                else if (i == 5)
                {
                    xGLNode = GaussLobattoRif(L, -0.2957581356);
                }
                else if (i == 6)
                {
                    xGLNode = GaussLobattoRif(L, 0.0);
                }
                else if (i == 7)
                {
                    xGLNode = GaussLobattoRif(L, 0.2957581356);
                }
                else if (i == 8)
                {
                    xGLNode = GaussLobattoRif(L, 0.5652353269);
                }
                else if (i == 9)
                {
                    xGLNode = GaussLobattoRif(L, 0.7844834736);
                }
                else if (i == 10)
                {
                    xGLNode = GaussLobattoRif(L, 0.9340014304);
                }
                else if (i == 11)
                {
                    xGLNode = GaussLobattoRif(L, 1.0);
                }
            }
            else if (NSections == 12)
            {
                // Twelve nodes. With L = 1 the sixth node gives 0.4317235336 and the seventh gives
                // 0.5682764664, the pair closest to the midpoint.
                if (i == 1)
                {
                    xGLNode = GaussLobattoRif(L, -1.0);
                }
                else if (i == 2)
                {
                    xGLNode = GaussLobattoRif(L, -0.9448992722);
                }
                else if (i == 3)
                {
                    xGLNode = GaussLobattoRif(L, -0.8192793216);
                }
                else if (i == 4)
                {
                    xGLNode = GaussLobattoRif(L, -0.632876153);
                }
                else if (i == 5)
                {
                    xGLNode = GaussLobattoRif(L, -0.3995309409);
                }
                else if (i == 6)
                {
                    xGLNode = GaussLobattoRif(L, -0.1365529328);
                }
                else if (i == 7)
                {
                    xGLNode = GaussLobattoRif(L, 0.1365529328);
                }
                else if (i == 8)
                {
                    xGLNode = GaussLobattoRif(L, 0.3995309409);
                }
                else if (i == 9)
                {
                    xGLNode = GaussLobattoRif(L, 0.632876153);
                }
                else if (i == 10)
                {
                    xGLNode = GaussLobattoRif(L, 0.8192793216);
                }
                else if (i == 11)
                {
                    xGLNode = GaussLobattoRif(L, 0.9448992722);
                }
                else if (i == 12)
                {
                    xGLNode = GaussLobattoRif(L, 1.0);
                }
            }
            else if (NSections == 13)
            {
                // Thirteen nodes, with the centre at i == 7. With L = 20 the second node gives 10
                // × (1 − 0.9533098466) = 0.466901534, and the twelfth gives 19.533098466.
                if (i == 1)
                {
                    xGLNode = GaussLobattoRif(L, -1.0);
                }
                else if (i == 2)
                {
                    xGLNode = GaussLobattoRif(L, -0.9533098466);
                }
                else if (i == 3)
                {
                    xGLNode = GaussLobattoRif(L, -0.8463475646);
                }
                else if (i == 4)
                {
                    xGLNode = GaussLobattoRif(L, -0.686188469);
                }
                else if (i == 5)
                {
                    xGLNode = GaussLobattoRif(L, -0.482909821);
                }
                else if (i == 6)
                {
                    xGLNode = GaussLobattoRif(L, -0.2492869301);
                }
                else if (i == 7)
                {
                    xGLNode = GaussLobattoRif(L, 0.0);
                }
                else if (i == 8)
                {
                    xGLNode = GaussLobattoRif(L, 0.2492869301);
                }
                else if (i == 9)
                {
                    xGLNode = GaussLobattoRif(L, 0.482909821);
                }
                else if (i == 10)
                {
                    xGLNode = GaussLobattoRif(L, 0.686188469);
                }
                else if (i == 11)
                {
                    xGLNode = GaussLobattoRif(L, 0.8463475646);
                }
                else if (i == 12)
                {
                    xGLNode = GaussLobattoRif(L, 0.9533098466);
                }
                else if (i == 13)
                {
                    xGLNode = GaussLobattoRif(L, 1.0);
                }
            }
            else if (NSections == 14)
            {
                // Fourteen nodes. With L = 10 the seventh node gives 5 × 0.8836681312 =
                // 4.418340656 and the eighth gives 5.581659344.
                if (i == 1)
                {
                    xGLNode = GaussLobattoRif(L, -1.0);
                }
                else if (i == 2)
                {
                    xGLNode = GaussLobattoRif(L, -0.9599350452);
                }
                else if (i == 3)
                {
                    xGLNode = GaussLobattoRif(L, -0.8678010538);
                }
                else if (i == 4)
                {
                    xGLNode = GaussLobattoRif(L, -0.728868599);
                }
                else if (i == 5)
                {
                    xGLNode = GaussLobattoRif(L, -0.5506394029);
                }
                else if (i == 6)
                {
                    xGLNode = GaussLobattoRif(L, -0.3427240133);
                }
                else if (i == 7)
                {
                    xGLNode = GaussLobattoRif(L, -0.1163318688);
                }
                else if (i == 8)
                {
                    xGLNode = GaussLobattoRif(L, 0.1163318688);
                }
                else if (i == 9)
                {
                    xGLNode = GaussLobattoRif(L, 0.3427240133);
                }
                else if (i == 10)
                {
                    xGLNode = GaussLobattoRif(L, 0.5506394029);
                }
                else if (i == 11)
                {
                    xGLNode = GaussLobattoRif(L, 0.728868599);
                }
                else if (i == 12)
                {
                    xGLNode = GaussLobattoRif(L, 0.8678010538);
                }
                else if (i == 13)
                {
                    xGLNode = GaussLobattoRif(L, 0.9599350452);
                }
                else if (i == 14)
                {
                    xGLNode = GaussLobattoRif(L, 1.0);
                }
            }
            else if (NSections == 15)
            {
                // Fifteen nodes, with the centre at i == 8. With L = 2 the second node gives 1 −
                // 0.9652459265 = 0.0347540735, so the nodes crowd toward both ends.
                if (i == 1)
                {
                    xGLNode = GaussLobattoRif(L, -1.0);
                }
                else if (i == 2)
                {
                    xGLNode = GaussLobattoRif(L, -0.9652459265);
                }
                else if (i == 3)
                {
                    xGLNode = GaussLobattoRif(L, -0.8850820442);
                }
                else if (i == 4)
                {
                    xGLNode = GaussLobattoRif(L, -0.7635196899);
                }
                else if (i == 5)
                {
                    xGLNode = GaussLobattoRif(L, -0.6062532054);
                }
                else if (i == 6)
                {
                    xGLNode = GaussLobattoRif(L, -0.4206380547);
                }
                else if (i == 7)
                {
                    xGLNode = GaussLobattoRif(L, -0.2153539553);
                }
                else if (i == 8)
                {
                    xGLNode = GaussLobattoRif(L, 0.0);
                }
                else if (i == 9)
                {
                    xGLNode = GaussLobattoRif(L, 0.2153539553);
                }
                else if (i == 10)
                {
                    xGLNode = GaussLobattoRif(L, 0.4206380547);
                }
                else if (i == 11)
                {
                    xGLNode = GaussLobattoRif(L, 0.6062532054);
                }
                else if (i == 12)
                {
                    xGLNode = GaussLobattoRif(L, 0.7635196899);
                }
                else if (i == 13)
                {
                    xGLNode = GaussLobattoRif(L, 0.8850820442);
                }
                else if (i == 14)
                {
                    xGLNode = GaussLobattoRif(L, 0.9652459265);
                }
                else if (i == 15)
                {
                    xGLNode = GaussLobattoRif(L, 1.0);
                }
            }
            else if (NSections == 16)
            {
                // Sixteen nodes. With L = 2 the eighth and ninth nodes give 0.8986737265 and
                // 1.1013262735.
                if (i == 1)
                {
                    xGLNode = GaussLobattoRif(L, -1.0);
                }
                else if (i == 2)
                {
                    xGLNode = GaussLobattoRif(L, -0.9695680462);
                }
                else if (i == 3)
                {
                    xGLNode = GaussLobattoRif(L, -0.899200533);
                }
                else if (i == 4)
                {
                    xGLNode = GaussLobattoRif(L, -0.7920082918);
                }
                else if (i == 5)
                {
                    xGLNode = GaussLobattoRif(L, -0.6523887028);
                }
                else if (i == 6)
                {
                    xGLNode = GaussLobattoRif(L, -0.4860594218);
                }
                else if (i == 7)
                {
                    xGLNode = GaussLobattoRif(L, -0.2998304689);
                }
                else if (i == 8)
                {
                    xGLNode = GaussLobattoRif(L, -0.1013262735);
                }
                else if (i == 9)
                {
                    xGLNode = GaussLobattoRif(L, 0.1013262735);
                }
                else if (i == 10)
                {
                    xGLNode = GaussLobattoRif(L, 0.2998304689);
                }
                else if (i == 11)
                {
                    xGLNode = GaussLobattoRif(L, 0.4860594218);
                }
                else if (i == 12)
                {
                    xGLNode = GaussLobattoRif(L, 0.6523887028);
                }
                else if (i == 13)
                {
                    xGLNode = GaussLobattoRif(L, 0.7920082918);
                }
                else if (i == 14)
                {
                    xGLNode = GaussLobattoRif(L, 0.899200533);
                }
                else if (i == 15)
                {
                    xGLNode = GaussLobattoRif(L, 0.9695680462);
                }
                else if (i == 16)
                {
                    xGLNode = GaussLobattoRif(L, 1.0);
                }
            }
            else if (NSections == 17)
            {
                // Seventeen nodes, with the centre at i == 9. With L = 10 the second node gives 5
                // × 0.0268678234 = 0.134339117.
                if (i == 1)
                {
                    xGLNode = GaussLobattoRif(L, -1.0);
                }
                else if (i == 2)
                {
                    xGLNode = GaussLobattoRif(L, -0.9731321766);
                }
                else if (i == 3)
                {
                    xGLNode = GaussLobattoRif(L, -0.9108799959);
                }
                else if (i == 4)
                {
                    xGLNode = GaussLobattoRif(L, -0.8156962512);
                }
                else if (i == 5)
                {
                    xGLNode = GaussLobattoRif(L, -0.6910289806);
                }
                else if (i == 6)
                {
                    xGLNode = GaussLobattoRif(L, -0.5413853993);
                }
                else if (i == 7)
                {
                    xGLNode = GaussLobattoRif(L, -0.3721744335);
                }
                else if (i == 8)
                {
                    xGLNode = GaussLobattoRif(L, -0.1895119735);
                }
                else if (i == 9)
                {
                    xGLNode = GaussLobattoRif(L, 0.0);
                }
                else if (i == 10)
                {
                    xGLNode = GaussLobattoRif(L, 0.1895119735);
                }
                else if (i == 11)
                {
                    xGLNode = GaussLobattoRif(L, 0.3721744335);
                }
                else if (i == 12)
                {
                    xGLNode = GaussLobattoRif(L, 0.5413853993);
                }
                else if (i == 13)
                {
                    xGLNode = GaussLobattoRif(L, 0.6910289806);
                }
                else if (i == 14)
                {
                    xGLNode = GaussLobattoRif(L, 0.8156962512);
                }
                else if (i == 15)
                {
                    xGLNode = GaussLobattoRif(L, 0.9108799959);
                }
                else if (i == 16)
                {
                    xGLNode = GaussLobattoRif(L, 0.9731321766);
                }
                else if (i == 17)
                {
                    xGLNode = GaussLobattoRif(L, 1.0);
                }
            }
            else if (NSections == 18)
            {
                // From eighteen nodes on the constants carry nine decimals. With L = 1 the ninth
                // node gives 0.5 × 0.910250907 = 0.4551254535 and the tenth gives 0.5448745465.
                if (i == 1)
                {
                    xGLNode = GaussLobattoRif(L, -1.0);
                }
                else if (i == 2)
                {
                    xGLNode = GaussLobattoRif(L, -0.976105557);
                }
                else if (i == 3)
                {
                    xGLNode = GaussLobattoRif(L, -0.920649185);
                }
                else if (i == 4)
                {
                    xGLNode = GaussLobattoRif(L, -0.835593535);
                }
                else if (i == 5)
                {
                    xGLNode = GaussLobattoRif(L, -0.723679329);
                }
                else if (i == 6)
                {
                    xGLNode = GaussLobattoRif(L, -0.588504834);
                }
                else if (i == 7)
                {
                    xGLNode = GaussLobattoRif(L, -0.434415037);
                }
                else if (i == 8)
                {
                    xGLNode = GaussLobattoRif(L, -0.266362653);
                }
                else if (i == 9)
                {
                    xGLNode = GaussLobattoRif(L, -0.089749093);
                }
                else if (i == 10)
                {
                    xGLNode = GaussLobattoRif(L, 0.089749093);
                }
                else if (i == 11)
                {
                    xGLNode = GaussLobattoRif(L, 0.266362653);
                }
                else if (i == 12)
                {
                    xGLNode = GaussLobattoRif(L, 0.434415037);
                }
                else if (i == 13)
                {
                    xGLNode = GaussLobattoRif(L, 0.588504834);
                }
                else if (i == 14)
                {
                    xGLNode = GaussLobattoRif(L, 0.723679329);
                }
                else if (i == 15)
                {
                    xGLNode = GaussLobattoRif(L, 0.835593535);
                }
                else if (i == 16)
                {
                    xGLNode = GaussLobattoRif(L, 0.920649185);
                }
                else if (i == 17)
                {
                    xGLNode = GaussLobattoRif(L, 0.976105557);
                }
                else if (i == 18)
                {
                    xGLNode = GaussLobattoRif(L, 1.0);
                }
            }
            else if (NSections == 19)
            {
                // Nineteen nodes, with the centre at i == 10. With L = 4 the second node gives 2 ×
                // 0.021388234 = 0.042776468.
                if (i == 1)
                {
                    xGLNode = GaussLobattoRif(L, -1.0);
                }
                else if (i == 2)
                {
                    xGLNode = GaussLobattoRif(L, -0.978611766);
                }
                else if (i == 3)
                {
                    xGLNode = GaussLobattoRif(L, -0.928901528);
                }
                else if (i == 4)
                {
                    xGLNode = GaussLobattoRif(L, -0.852460578);
                }
                else if (i == 5)
                {
                    xGLNode = GaussLobattoRif(L, -0.751494203);
                }
                else if (i == 6)
                {
                    xGLNode = GaussLobattoRif(L, -0.628908137);
                }
                else if (i == 7)
                {
                    xGLNode = GaussLobattoRif(L, -0.488229286);
                }
                else if (i == 8)
                {
                    xGLNode = GaussLobattoRif(L, -0.333504848);
                }
                else if (i == 9)
                {
                    xGLNode = GaussLobattoRif(L, -0.169186023);
                }
                else if (i == 10)
                {
                    xGLNode = GaussLobattoRif(L, 0.0);
                }
                else if (i == 11)
                {
                    xGLNode = GaussLobattoRif(L, 0.169186023);
                }
                else if (i == 12)
                {
                    xGLNode = GaussLobattoRif(L, 0.333504848);
                }
                else if (i == 13)
                {
                    xGLNode = GaussLobattoRif(L, 0.488229286);
                }
                else if (i == 14)
                {
                    xGLNode = GaussLobattoRif(L, 0.628908137);
                }
                else if (i == 15)
                {
                    xGLNode = GaussLobattoRif(L, 0.751494203);
                }
                else if (i == 16)
                {
                    xGLNode = GaussLobattoRif(L, 0.852460578);
                }
                else if (i == 17)
                {
                    xGLNode = GaussLobattoRif(L, 0.928901528);
                }
                else if (i == 18)
                {
                    xGLNode = GaussLobattoRif(L, 0.978611766);
                }
                else if (i == 19)
                {
                    xGLNode = GaussLobattoRif(L, 1.0);
                }
            }
            else if (NSections == 20)
            {
                // Twenty nodes, the largest table. With L = 10 the tenth node gives 5 ×
                // 0.919454063 = 4.597270315 and the eleventh gives 5.402729685.
                if (i == 1)
                {
                    xGLNode = GaussLobattoRif(L, -1.0);
                }
                else if (i == 2)
                {
                    xGLNode = GaussLobattoRif(L, -0.980743705);
                }
                else if (i == 3)
                {
                    xGLNode = GaussLobattoRif(L, -0.935934499);
                }
                else if (i == 4)
                {
                    xGLNode = GaussLobattoRif(L, -0.866877978);
                }
                else if (i == 5)
                {
                    xGLNode = GaussLobattoRif(L, -0.775368261);
                }
                else if (i == 6)
                {
                    xGLNode = GaussLobattoRif(L, -0.663776402);
                }
                else if (i == 7)
                {
                    xGLNode = GaussLobattoRif(L, -0.534992864);
                }
                else if (i == 8)
                {
                    xGLNode = GaussLobattoRif(L, -0.392353184);
                }
                else if (i == 9)
                {
                    xGLNode = GaussLobattoRif(L, -0.239551706);
                }
                else if (i == 10)
                {
                    xGLNode = GaussLobattoRif(L, -0.080545937);
                }
                else if (i == 11)
                {
                    xGLNode = GaussLobattoRif(L, 0.080545937);
                }
                else if (i == 12)
                {
                    xGLNode = GaussLobattoRif(L, 0.239551706);
                }
                else if (i == 13)
                {
                    xGLNode = GaussLobattoRif(L, 0.392353184);
                }
                else if (i == 14)
                {
                    xGLNode = GaussLobattoRif(L, 0.534992864);
                }
                else if (i == 15)
                {
                    xGLNode = GaussLobattoRif(L, 0.663776402);
                }
                else if (i == 16)
                {
                    xGLNode = GaussLobattoRif(L, 0.775368261);
                }
                else if (i == 17)
                {
                    xGLNode = GaussLobattoRif(L, 0.866877978);
                }
                else if (i == 18)
                {
                    xGLNode = GaussLobattoRif(L, 0.935934499);
                }
                else if (i == 19)
                {
                    xGLNode = GaussLobattoRif(L, 0.980743705);
                }
                else if (i == 20)
                {
                    xGLNode = GaussLobattoRif(L, 1.0);
                }
            }

            else if (NSections > 20)
            {
                // Above 20 nodes there is no table. The index is checked here because
                // GaussLobattoPoint takes it unchecked, and an index outside 1..NSections leaves
                // the result at 0.0.
                if (i >= 1 && i <= NSections)
                {
                    xGLNode = GaussLobattoRif(L, GaussLobattoPoint(i, NSections));
                }
            }

            return xGLNode;
        }

        /// <summary>
        /// Returns the one-based node i of NSections Gauss–Lobatto points on [-1, 1], found by
        /// Newton iteration from the Chebyshev–Gauss–Lobatto points.
        /// </summary>
        private static double GaussLobattoPoint(int i, int NSections)
        {
            // n is the degree of the Legendre polynomial whose derivative has the interior nodes
            // as its roots. For example, 21 nodes use n = 20.
            int n = NSections - 1;
            // The starting guess rises with i: i = 1 gives −cos 0 = −1 and i = NSections gives
            // −cos π = 1. The computed nodes therefore come out in the same ascending order as the
            // tables.
            double x = -Math.Cos(Math.PI * (i - 1) / n);
            // At most 100 Newton steps. If the tolerance is never reached, the last estimate is
            // returned.
            for (int iter = 0; iter < 100; iter++)
            {
                double p1 = Legendre(n, x, out double p0);
                // The numerator equals −(1 − x²)·P_n'(x)/n, which is zero at ±1 and at the roots
                // of P_n'. At the endpoints dx is therefore 0 on the first pass, so they stay
                // exactly −1 and 1 and the loop stops at once.
                double dx = (x * p1 - p0) / ((n + 1) * p1);
                x -= dx;
                // 1e-15 is close to double precision for values of magnitude up to 1.
                if (Math.Abs(dx) < 1e-15)
                {
                    break;
                }
            }
            return x;
        }

        /// <summary>
        /// Returns the Legendre polynomial P_n at x by the three-term recurrence, with P_(n-1) in
        /// previous.
        /// </summary>
        private static double Legendre(int n, double x, out double previous)
        {
            // Starts from P0 = 1 and P1 = x. For n = 1 the loop is skipped, so the result is x
            // with previous = 1.
            double p0 = 1.0, p1 = x;
            for (int k = 2; k <= n; k++)
            {
                // Uses k·P_k = (2k − 1)·x·P_(k−1) − (k − 1)·P_(k−2). For n = 2 and x = 0.5 this
                // gives (3 × 0.5 × 0.5 − 1) / 2 = −0.125, with previous = 0.5.
                double p2 = ((2 * k - 1) * x * p1 - (k - 1) * p0) / k;
                p0 = p1;
                p1 = p2;
            }
            previous = p0;
            return p1;
        }

        /// <summary>
        /// Maps x on [−1, 1] linearly onto [0, L], so −1 goes to 0, 0 to L/2 and 1 to L. For
        /// example, L = 6 and x = 0.5 give 3 × 1.5 = 4.5.
        /// </summary>
        private static double GaussLobattoRif(double L, double x_vetti)
        {
            return (L / 2.0 * (1.0 + x_vetti));
        }
    }
}
