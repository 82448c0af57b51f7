/*
 * Computes the centroid G of a Vertex element, the afference rows that tie its six degrees of
 * freedom (translations in Aff[0..2], rotations in Aff[3..5]) to global ones, and its lumped mass
 * contribution. ComputeG must run before anything that reads G: ComputeAffSlaved places a probe
 * node at G, and the point afference methods and FindAff_p_v measure lever arms from G. A
 * non-slave Vertex numbers its own rows through ComputeAff. A slave instead builds its rows from
 * its master Quad or Vertex, by asking the master's PointAfference and RotationalAfference for the
 * motion of G. ComputeMaskM and AssembleM scatter the matrix from ComputeLocalMassfromSelfWeight
 * through the same Aff rows, and RiconosciNormale separately finds an in-plane edge normal of a
 * triangle.
 */
using MatrixManager;
using Microsoft.Xna.Framework;
using ModelLibrary;
using Objects.Material;
using TeltaZo;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary.CSML;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using Matrix = UtilityLibrary.CSML.Matrix;

namespace Objects
{
    /// <summary>
    /// Rappresenta un elemento Vertex 
    /// Un elemento Vertex è un elemento cuneo a 6 nodi di spessore di calotta, spessore di piede e dell'arco interno ed esterno
    /// </summary>
    public partial class Vertex : ComputationalElement, ISerializable
    {
        /// <summary>
        /// Funzione che calcola il punto G, questa funzione serve per capire se il vertice maestro
        /// si trova all'interno del contorno piano del vertice slave, ossia se il vertice slave è un vertice a molla
        /// oppure un vertice superficiale
        /// </summary>
        /// <param name="nodes"></param>
        public void ComputeG(List<Node> nodes)
        {
            var v = this;
            // Four outline points are stored, but the fourth repeats the first, so the closed
            // outline has three distinct corners; the moment sums below are written for four
            // points.
            double[] X = new double[4];
            double[] Y = new double[4];

            // The local frame has its origin at the middle of the first edge: corner 0 sits at x =
            // -Length[0]/2 and corner 1 at +Length[0]/2, both on y = 0.
            X[0] = -v.Length[0] / 2; Y[0] = 0;
            X[1] = v.Length[0] / 2; Y[1] = 0;
            // Corner 2 is reached from corner 1 by stepping Length[1] back along x by Cos[1] and
            // up along y by Sin[1]. Example: Length[0] = 4, Length[1] = 2, Cos[1] = 0, Sin[1] = 1
            // give corners (-2,0), (2,0), (2,2).
            X[2] = v.Length[0] / 2 - v.Length[1] * v.Cos[1]; Y[2] = v.Length[1] * v.Sin[1];
            X[3] = X[0]; Y[3] = Y[0];

            // The volume divides both sums below, so a zero volume makes Xg and Yg infinite or NaN
            // and G unusable. M3x and M3y are polynomials in the corner coordinates weighted by
            // Thickness[0..2]; divided by the volume they give the local x and y of G. Because
            // Y[0], Y[1] and Y[3] are all zero here, only the terms containing Y[2] contribute to
            // either sum. Thickness needs at least three entries, and Length, Cos and Sin at least
            // two.
            double vol = GetVolume();

            //Viene computato prima la componente del
            //terzo quad del simbolo momento statico
            #region ''' Componente del quadrante III del momento statico ''' 

            double M3x = -v.Thickness[0] * X[0] * X[1] * Y[0] / 12
            - v.Thickness[1] * X[0] * X[1] * Y[0] / 24
            - v.Thickness[2] * X[0] * X[1] * Y[0] / 72
            - v.Thickness[0] * X[0] * X[1] * Y[0] / 36
            - v.Thickness[0] * Math.Pow(X[1], 2) * Y[0] / 24
            - v.Thickness[1] * Math.Pow(X[1], 2) * Y[0] / 12
            - v.Thickness[2] * Math.Pow(X[1], 2) * Y[0] / 36
            - v.Thickness[0] * Math.Pow(X[1], 2) * Y[0] / 72
            + v.Thickness[1] * X[0] * X[2] * Y[0] / 72
            - v.Thickness[0] * X[0] * X[2] * Y[0] / 72
            + v.Thickness[1] * X[1] * X[2] * Y[0] / 36
            - v.Thickness[2] * X[1] * X[2] * Y[0] / 72
            - v.Thickness[0] * X[1] * X[2] * Y[0] / 72
            + v.Thickness[1] * Math.Pow(X[2], 2) * Y[0] / 72
            - v.Thickness[0] * Math.Pow(X[2], 2) * Y[0] / 72
            + v.Thickness[0] * X[0] * X[3] * Y[0] / 12
            + v.Thickness[1] * X[0] * X[3] * Y[0] / 36
            + v.Thickness[2] * X[0] * X[3] * Y[0] / 72
            + v.Thickness[0] * X[0] * X[3] * Y[0] / 24
            + v.Thickness[1] * X[1] * X[3] * Y[0] / 72
            - v.Thickness[0] * X[1] * X[3] * Y[0] / 72
            + v.Thickness[1] * X[2] * X[3] * Y[0] / 72
            + v.Thickness[2] * X[2] * X[3] * Y[0] / 72
            - v.Thickness[0] * X[2] * X[3] * Y[0] / 36
            + v.Thickness[0] * Math.Pow(X[3], 2) * Y[0] / 24
            + v.Thickness[1] * Math.Pow(X[3], 2) * Y[0] / 72
            + v.Thickness[2] * Math.Pow(X[3], 2) * Y[0] / 36
            + v.Thickness[0] * Math.Pow(X[3], 2) * Y[0] / 12
            + v.Thickness[0] * Math.Pow(X[0], 2) * Y[1] / 12
            + v.Thickness[1] * Math.Pow(X[0], 2) * Y[1] / 24
            + v.Thickness[2] * Math.Pow(X[0], 2) * Y[1] / 72
            + v.Thickness[0] * Math.Pow(X[0], 2) * Y[1] / 36
            + v.Thickness[0] * X[0] * X[1] * Y[1] / 24
            + v.Thickness[1] * X[0] * X[1] * Y[1] / 12
            + v.Thickness[2] * X[0] * X[1] * Y[1] / 36
            + v.Thickness[0] * X[0] * X[1] * Y[1] / 72
            - v.Thickness[0] * X[0] * X[2] * Y[1] / 72
            + v.Thickness[2] * X[0] * X[2] * Y[1] / 72
            - v.Thickness[0] * X[1] * X[2] * Y[1] / 36
            - v.Thickness[1] * X[1] * X[2] * Y[1] / 12
            - v.Thickness[2] * X[1] * X[2] * Y[1] / 24
            - v.Thickness[0] * X[1] * X[2] * Y[1] / 72
            - v.Thickness[0] * Math.Pow(X[2], 2) * Y[1] / 72
            - v.Thickness[1] * Math.Pow(X[2], 2) * Y[1] / 24
            - v.Thickness[2] * Math.Pow(X[2], 2) * Y[1] / 12
            - v.Thickness[0] * Math.Pow(X[2], 2) * Y[1] / 36
            - v.Thickness[0] * X[0] * X[3] * Y[1] / 36
            + v.Thickness[2] * X[0] * X[3] * Y[1] / 72
            + v.Thickness[0] * X[0] * X[3] * Y[1] / 72
            - v.Thickness[0] * X[1] * X[3] * Y[1] / 72
            + v.Thickness[2] * X[1] * X[3] * Y[1] / 72
            - v.Thickness[0] * X[2] * X[3] * Y[1] / 72
            + v.Thickness[2] * X[2] * X[3] * Y[1] / 36
            - v.Thickness[0] * X[2] * X[3] * Y[1] / 72
            - v.Thickness[0] * Math.Pow(X[3], 2) * Y[1] / 72
            + v.Thickness[2] * Math.Pow(X[3], 2) * Y[1] / 72
            - v.Thickness[1] * Math.Pow(X[0], 2) * Y[2] / 72
            + v.Thickness[0] * Math.Pow(X[0], 2) * Y[2] / 72
            + v.Thickness[0] * X[0] * X[1] * Y[2] / 72
            - v.Thickness[1] * X[0] * X[1] * Y[2] / 36
            + v.Thickness[0] * X[0] * X[1] * Y[2] / 72
            + v.Thickness[0] * Math.Pow(X[1], 2) * Y[2] / 36
            + v.Thickness[1] * Math.Pow(X[1], 2) * Y[2] / 12
            + v.Thickness[2] * Math.Pow(X[1], 2) * Y[2] / 24
            + v.Thickness[0] * Math.Pow(X[1], 2) * Y[2] / 72
            - v.Thickness[1] * X[0] * X[2] * Y[2] / 72
            + v.Thickness[0] * X[0] * X[2] * Y[2] / 72
            + v.Thickness[0] * X[1] * X[2] * Y[2] / 72
            + v.Thickness[1] * X[1] * X[2] * Y[2] / 24
            + v.Thickness[2] * X[1] * X[2] * Y[2] / 12
            + v.Thickness[0] * X[1] * X[2] * Y[2] / 36
            - v.Thickness[0] * X[0] * X[3] * Y[2] / 72
            - v.Thickness[1] * X[0] * X[3] * Y[2] / 72
            + v.Thickness[0] * X[0] * X[3] * Y[2] / 36
            - v.Thickness[1] * X[1] * X[3] * Y[2] / 72
            + v.Thickness[0] * X[1] * X[3] * Y[2] / 72
            - v.Thickness[0] * X[2] * X[3] * Y[2] / 72
            - v.Thickness[1] * X[2] * X[3] * Y[2] / 36
            - v.Thickness[2] * X[2] * X[3] * Y[2] / 12
            - v.Thickness[0] * X[2] * X[3] * Y[2] / 24
            - v.Thickness[0] * Math.Pow(X[3], 2) * Y[2] / 36
            - v.Thickness[1] * Math.Pow(X[3], 2) * Y[2] / 72
            - v.Thickness[2] * Math.Pow(X[3], 2) * Y[2] / 24
            - v.Thickness[0] * Math.Pow(X[3], 2) * Y[2] / 12
            - v.Thickness[0] * Math.Pow(X[0], 2) * Y[3] / 12
            - v.Thickness[1] * Math.Pow(X[0], 2) * Y[3] / 36
            - v.Thickness[2] * Math.Pow(X[0], 2) * Y[3] / 72
            - v.Thickness[0] * Math.Pow(X[0], 2) * Y[3] / 24
            + v.Thickness[0] * X[0] * X[1] * Y[3] / 36
            - v.Thickness[1] * X[0] * X[1] * Y[3] / 72
            - v.Thickness[2] * X[0] * X[1] * Y[3] / 72
            + v.Thickness[0] * Math.Pow(X[1], 2) * Y[3] / 72
            - v.Thickness[2] * Math.Pow(X[1], 2) * Y[3] / 72
            + v.Thickness[0] * X[0] * X[2] * Y[3] / 72
            - v.Thickness[2] * X[0] * X[2] * Y[3] / 72
            + v.Thickness[0] * X[1] * X[2] * Y[3] / 72
            + v.Thickness[1] * X[1] * X[2] * Y[3] / 72
            - v.Thickness[2] * X[1] * X[2] * Y[3] / 36
            + v.Thickness[0] * Math.Pow(X[2], 2) * Y[3] / 72
            + v.Thickness[1] * Math.Pow(X[2], 2) * Y[3] / 36
            + v.Thickness[2] * Math.Pow(X[2], 2) * Y[3] / 12
            + v.Thickness[0] * Math.Pow(X[2], 2) * Y[3] / 24
            - v.Thickness[0] * X[0] * X[3] * Y[3] / 24
            - v.Thickness[1] * X[0] * X[3] * Y[3] / 72
            - v.Thickness[2] * X[0] * X[3] * Y[3] / 36
            - v.Thickness[0] * X[0] * X[3] * Y[3] / 12
            + v.Thickness[0] * X[1] * X[3] * Y[3] / 72
            - v.Thickness[2] * X[1] * X[3] * Y[3] / 72
            + v.Thickness[0] * X[2] * X[3] * Y[3] / 36
            + v.Thickness[1] * X[2] * X[3] * Y[3] / 72
            + v.Thickness[2] * X[2] * X[3] * Y[3] / 24
            + v.Thickness[0] * X[2] * X[3] * Y[3] / 12;


            #endregion


            //Viene computata solo la componente del
            //secondo quad della matrice del momento statico
            #region '''Componente del secondo quad del momento statico'''

            double M3y = -v.Thickness[0] * X[1] * Math.Pow(Y[0], 2) / 12
            - v.Thickness[1] * X[1] * Math.Pow(Y[0], 2) / 24
            - v.Thickness[2] * X[1] * Math.Pow(Y[0], 2) / 72
            - v.Thickness[0] * X[1] * Math.Pow(Y[0], 2) / 36
            + v.Thickness[1] * X[2] * Math.Pow(Y[0], 2) / 72
            - v.Thickness[0] * X[2] * Math.Pow(Y[0], 2) / 72
            + v.Thickness[0] * X[3] * Math.Pow(Y[0], 2) / 12
            + v.Thickness[1] * X[3] * Math.Pow(Y[0], 2) / 36
            + v.Thickness[2] * X[3] * Math.Pow(Y[0], 2) / 72
            + v.Thickness[0] * X[3] * Math.Pow(Y[0], 2) / 24
            + v.Thickness[0] * X[0] * Y[0] * Y[1] / 12
            + v.Thickness[1] * X[0] * Y[0] * Y[1] / 24
            + v.Thickness[2] * X[0] * Y[0] * Y[1] / 72
            + v.Thickness[0] * X[0] * Y[0] * Y[1] / 36
            - v.Thickness[0] * X[1] * Y[0] * Y[1] / 24
            - v.Thickness[1] * X[1] * Y[0] * Y[1] / 12
            - v.Thickness[2] * X[1] * Y[0] * Y[1] / 36
            - v.Thickness[0] * X[1] * Y[0] * Y[1] / 72
            - v.Thickness[0] * X[2] * Y[0] * Y[1] / 72
            + v.Thickness[1] * X[2] * Y[0] * Y[1] / 36
            - v.Thickness[0] * X[2] * Y[0] * Y[1] / 72
            - v.Thickness[0] * X[3] * Y[0] * Y[1] / 36
            + v.Thickness[1] * X[3] * Y[0] * Y[1] / 72
            + v.Thickness[2] * X[3] * Y[0] * Y[1] / 72
            + v.Thickness[0] * X[0] * Math.Pow(Y[1], 2) / 24
            + v.Thickness[1] * X[0] * Math.Pow(Y[1], 2) / 12
            + v.Thickness[2] * X[0] * Math.Pow(Y[1], 2) / 36
            + v.Thickness[0] * X[0] * Math.Pow(Y[1], 2) / 72
            - v.Thickness[0] * X[2] * Math.Pow(Y[1], 2) / 36
            - v.Thickness[1] * X[2] * Math.Pow(Y[1], 2) / 12
            - v.Thickness[2] * X[2] * Math.Pow(Y[1], 2) / 24
            - v.Thickness[0] * X[2] * Math.Pow(Y[1], 2) / 72
            - v.Thickness[0] * X[3] * Math.Pow(Y[1], 2) / 72
            + v.Thickness[2] * X[3] * Math.Pow(Y[1], 2) / 72
            - v.Thickness[1] * X[0] * Y[0] * Y[2] / 72
            + v.Thickness[0] * X[0] * Y[0] * Y[2] / 72
            + v.Thickness[0] * X[1] * Y[0] * Y[2] / 72
            - v.Thickness[2] * X[1] * Y[0] * Y[2] / 72
            + v.Thickness[1] * X[2] * Y[0] * Y[2] / 72
            - v.Thickness[0] * X[2] * Y[0] * Y[2] / 72
            - v.Thickness[0] * X[3] * Y[0] * Y[2] / 72
            + v.Thickness[2] * X[3] * Y[0] * Y[2] / 72
            - v.Thickness[1] * X[0] * Y[1] * Y[2] / 36
            + v.Thickness[2] * X[0] * Y[1] * Y[2] / 72
            + v.Thickness[0] * X[0] * Y[1] * Y[2] / 72
            + v.Thickness[0] * X[1] * Y[1] * Y[2] / 36
            + v.Thickness[1] * X[1] * Y[1] * Y[2] / 12
            + v.Thickness[2] * X[1] * Y[1] * Y[2] / 24
            + v.Thickness[0] * X[1] * Y[1] * Y[2] / 72
            - v.Thickness[0] * X[2] * Y[1] * Y[2] / 72
            - v.Thickness[1] * X[2] * Y[1] * Y[2] / 24
            - v.Thickness[2] * X[2] * Y[1] * Y[2] / 12
            - v.Thickness[0] * X[2] * Y[1] * Y[2] / 36
            - v.Thickness[0] * X[3] * Y[1] * Y[2] / 72
            - v.Thickness[1] * X[3] * Y[1] * Y[2] / 72
            + v.Thickness[2] * X[3] * Y[1] * Y[2] / 36
            - v.Thickness[1] * X[0] * Math.Pow(Y[2], 2) / 72
            + v.Thickness[0] * X[0] * Math.Pow(Y[2], 2) / 72
            + v.Thickness[0] * X[1] * Math.Pow(Y[2], 2) / 72
            + v.Thickness[1] * X[1] * Math.Pow(Y[2], 2) / 24
            + v.Thickness[2] * X[1] * Math.Pow(Y[2], 2) / 12
            + v.Thickness[0] * X[1] * Math.Pow(Y[2], 2) / 36
            - v.Thickness[0] * X[3] * Math.Pow(Y[2], 2) / 72
            - v.Thickness[1] * X[3] * Math.Pow(Y[2], 2) / 36
            - v.Thickness[2] * X[3] * Math.Pow(Y[2], 2) / 12
            - v.Thickness[0] * X[3] * Math.Pow(Y[2], 2) / 24
            - v.Thickness[0] * X[0] * Y[0] * Y[3] / 12
            - v.Thickness[1] * X[0] * Y[0] * Y[3] / 36
            - v.Thickness[2] * X[0] * Y[0] * Y[3] / 72
            - v.Thickness[0] * X[0] * Y[0] * Y[3] / 24
            + v.Thickness[0] * X[1] * Y[0] * Y[3] / 36
            - v.Thickness[2] * X[1] * Y[0] * Y[3] / 72
            - v.Thickness[0] * X[1] * Y[0] * Y[3] / 72
            + v.Thickness[0] * X[2] * Y[0] * Y[3] / 72
            + v.Thickness[1] * X[2] * Y[0] * Y[3] / 72
            - v.Thickness[0] * X[2] * Y[0] * Y[3] / 36
            + v.Thickness[0] * X[3] * Y[0] * Y[3] / 24
            + v.Thickness[1] * X[3] * Y[0] * Y[3] / 72
            + v.Thickness[2] * X[3] * Y[0] * Y[3] / 36
            + v.Thickness[0] * X[3] * Y[0] * Y[3] / 12
            - v.Thickness[1] * X[0] * Y[1] * Y[3] / 72
            + v.Thickness[0] * X[0] * Y[1] * Y[3] / 72
            + v.Thickness[0] * X[1] * Y[1] * Y[3] / 72
            - v.Thickness[2] * X[1] * Y[1] * Y[3] / 72
            + v.Thickness[1] * X[2] * Y[1] * Y[3] / 72
            - v.Thickness[0] * X[2] * Y[1] * Y[3] / 72
            - v.Thickness[0] * X[3] * Y[1] * Y[3] / 72
            + v.Thickness[2] * X[3] * Y[1] * Y[3] / 72
            - v.Thickness[1] * X[0] * Y[2] * Y[3] / 72
            - v.Thickness[2] * X[0] * Y[2] * Y[3] / 72
            + v.Thickness[0] * X[0] * Y[2] * Y[3] / 36
            + v.Thickness[0] * X[1] * Y[2] * Y[3] / 72
            - v.Thickness[2] * X[1] * Y[2] * Y[3] / 36
            + v.Thickness[0] * X[1] * Y[2] * Y[3] / 72
            + v.Thickness[0] * X[2] * Y[2] * Y[3] / 72
            + v.Thickness[1] * X[2] * Y[2] * Y[3] / 36
            + v.Thickness[2] * X[2] * Y[2] * Y[3] / 12
            + v.Thickness[0] * X[2] * Y[2] * Y[3] / 24
            - v.Thickness[0] * X[3] * Y[2] * Y[3] / 36
            - v.Thickness[1] * X[3] * Y[2] * Y[3] / 72
            - v.Thickness[2] * X[3] * Y[2] * Y[3] / 24
            - v.Thickness[0] * X[3] * Y[2] * Y[3] / 12
            - v.Thickness[0] * X[0] * Math.Pow(Y[3], 2) / 24
            - v.Thickness[1] * X[0] * Math.Pow(Y[3], 2) / 72
            - v.Thickness[2] * X[0] * Math.Pow(Y[3], 2) / 36
            - v.Thickness[0] * X[0] * Math.Pow(Y[3], 2) / 12
            + v.Thickness[0] * X[1] * Math.Pow(Y[3], 2) / 72
            - v.Thickness[2] * X[1] * Math.Pow(Y[3], 2) / 72
            + v.Thickness[0] * X[2] * Math.Pow(Y[3], 2) / 36
            + v.Thickness[1] * X[2] * Math.Pow(Y[3], 2) / 72
            + v.Thickness[2] * X[2] * Math.Pow(Y[3], 2) / 24
            + v.Thickness[0] * X[2] * Math.Pow(Y[3], 2) / 12;

            #endregion

            //Viene computata le coordinate Xg e Yg
            double Xg = M3x / vol;
            // Xg and Yg are local coordinates measured from the middle of the first edge, along e1
            // and e2 respectively.
            double Yg = M3y / vol;

            //Viene computato il baricentro
            Vector3 point = new Vector3();
            // G is mapped to global space by starting at the midpoint of nodes[0] and nodes[1] and
            // stepping Xg along e1 and Yg along e2. Example: nodes at (0,0,0) and (2,0,0), e1
            // along X, e2 along Y, Xg = 0.1 and Yg = 0.3 give G = (1.1, 0.3, 0). nodes needs at
            // least two entries, and only the first two are read.
            point.X = (float)((nodes[0].X + nodes[1].X) / 2 + Xg * v.ReferenceSystem.e1.X + Yg * v.ReferenceSystem.e2.X);
            point.Y = (float)((nodes[0].Y + nodes[1].Y) / 2 + Xg * v.ReferenceSystem.e1.Y + Yg * v.ReferenceSystem.e2.Y);
            point.Z = (float)((nodes[0].Z + nodes[1].Z) / 2 + Xg * v.ReferenceSystem.e1.Z + Yg * v.ReferenceSystem.e2.Z);
            // The result is stored on the element, where ComputeAffSlaved, both PointAfference
            // overloads and FindAff_p_v read it. Each component is computed in double and cast to
            // float.
            v.G = point;

        }

        /// <summary>
        /// Calcola le afferenze dei gradi di libertà di un oggetto Vertex
        /// </summary>
        /// <param name="gdl"></param>
        public static int ComputeAff(Vertex v, int gdl)
        {
            // Slave vertices return 0 and are left to ComputeAffSlaved, which builds their rows
            // from the master.
            if (!v.IsSlave())
            {
                // Passes gdl and the total row count to AfferenceMatrix.ComputeAff to fill v.Aff.
                // The value returned is the constant 6 and does not follow GetDimAffTot().
                AfferenceMatrix.ComputeAff(v.Aff, gdl, v.GetDimAffTot());
                return 6;
            }
            return 0;
        }

        /// <summary>
        /// For a slave, rebuilds each of the six Aff rows as a combination of the master's degrees
        /// of freedom, using the master's rigid motion at G. A non-slave is left untouched and
        /// returns 0.
        /// </summary>
        public override int ComputeAffSlaved(int gdl)
        {
            var _this = this;
            var collection = Model.GetIstance().Collections;
            if (_this.IsSlave())
            {
                // The master is looked up in the shared model collections by key and type, and a
                // null result means it was not found.
                var master = collection.TryGetElement(_this.MasterElementKey, _this.MasterElementType);
                if (master == null)
                {
                    // Without a master, the vertex logs a warning and falls back to numbering its
                    // own rows from gdl, like a free element. In that case it returns
                    // GetDimAffTot() instead of 0.
                    EventLoggerAndDebug.Logger.Log("Unable to apply internal constraint for Vertex element " + _this.Name + " because it's missing master element " + _this.MasterElementType + " " + _this.MasterElementKey, EventLoggerAndDebug.DebugLevel.WARNING);
                    AfferenceMatrix.ComputeAff(_this.Aff, gdl, _this.GetDimAffTot());
                    return _this.GetDimAffTot();
                }
                // Init runs before the master's methods, which add entries to the rows they are
                // given through Add_Gdl and Add_Alfa.
                AfferenceMatrix.Init(_this.Aff, _this.GetDimAffTot());
                // A probe node at G (key 0) stands for the slave's reference point, so G must
                // already have been set by ComputeG.
                Node temp = new Node(0, _this.G.X, _this.G.Y, _this.G.Z);
                Vector3 dir = new Vector3();
                dir.X = 0; dir.Y = 0; dir.Z = 0;
                // Only Quad and Vertex masters are handled. For any other type, the rows stay as
                // Init left them and the method still returns 0.
                if (master.TypeElem == ElementTypeEnum.Quad)
                {
                    var q = master.GetAs<Quad>();
                    for (int i = 0; i < 3; i++)
                    {
                        if (i == 0)
                            dir = Vector3.UnitX;
                        else if (i == 1)
                            dir = Vector3.UnitY;
                        else if (i == 2)
                            dir = Vector3.UnitZ;
                        // For axis i, row i receives the master's displacement of G along that
                        // axis and row i+3 the master's rotation about it. This keeps the layout
                        // of rows 0..2 for translations and 3..5 for rotations.
                        q.PointAfference(temp, dir, _this.Aff[i]);
                        q.RotationalAfference(dir, _this.Aff[i + 3]);
                    }
                }
                else if (master.TypeElem == ElementTypeEnum.Vertex)
                {
                    // Same construction with a Vertex master, which runs the PointAfference and
                    // RotationalAfference defined below on that master.
                    var q = master.GetAs<Vertex>();
                    for (int i = 0; i < 3; i++)
                    {
                        if (i == 0)
                            dir = Vector3.UnitX;
                        else if (i == 1)
                            dir = Vector3.UnitY;
                        else if (i == 2)
                            dir = Vector3.UnitZ;
                        q.PointAfference(temp, dir, _this.Aff[i]);
                        q.RotationalAfference(dir, _this.Aff[i + 3]);
                    }
                }
            }
            // Returns 0 for a slave with a master, because its rows reference the master's degrees
            // of freedom rather than newly numbered ones.
            return 0;
        }


        /// <summary>
        /// Serve per calcolare le afferenze dello spostamento di un punto per il Vertex.
        /// </summary>
        /// <param name="_n">Nodo su cui vengono computate le afferenze.</param>
        /// <param name="Dir">Direzione in cui viene computate le afferenze.</param>
        /// <param name="Aff">Matrice delle afferenze.</param>
        public void PointAfference(Node _n, Vector3 Dir, AfferenceMatrix Aff)
        {
            var _this = this;

            // Translational part: each nonzero component of Dir appends the first degree of
            // freedom of the matching translation row, weighted by that component. Only entry 0 of
            // each row is read.
            if (Dir.X != 0)
            {
                Aff.Add_Gdl(_this.Aff[0].Read_Gdl(0));
                Aff.Add_Alfa(_this.Aff[0].Read_Alfa(0) * Dir.X);
            }
            if (Dir.Y != 0)
            {
                Aff.Add_Gdl(_this.Aff[1].Read_Gdl(0));
                Aff.Add_Alfa(_this.Aff[1].Read_Alfa(0) * Dir.Y);
            }
            if (Dir.Z != 0)
            {
                Aff.Add_Gdl(_this.Aff[2].Read_Gdl(0));
                Aff.Add_Alfa(_this.Aff[2].Read_Alfa(0) * Dir.Z);
            }

            Vector3 Z;
            Vector3 temp;

            // Rotational part: a rotation about axis k moves the point by e_k × r, with r = point
            // − G. The displacement along Dir therefore adds Dir·(e_k × r) times rotation row 3+k.
            for (int k = 0; k < 3; k++)
            {
                if (k == 0)
                {
                    Z.X = 1.0f; Z.Y = 0.0f; Z.Z = 0.0f;
                }
                else if (k == 1)
                {
                    Z.X = 0.0f; Z.Y = 1.0f; Z.Z = 0.0f;
                }
                else
                {
                    Z.X = 0.0f; Z.Y = 0.0f; Z.Z = 1.0f;
                }
                // Example: Dir along X and r = (0,2,0). For k = 2, (0,0,1) × (0,2,0) = (-2,0,0),
                // so row 5 is appended with weight -2. For k = 0 the product is (0,0,2), which is
                // orthogonal to Dir, so nothing is added.
                temp = Vector3.Cross(Z, _n.Point - _this.G);

                // Each of the three component products is appended as its own entry, so one degree
                // of freedom can appear up to three times with partial weights. Zero products are
                // skipped.
                if (Dir.X * temp.X != 0)
                {
                    Aff.Add_Gdl(_this.Aff[3 + k].Read_Gdl(0));
                    Aff.Add_Alfa(_this.Aff[3 + k].Read_Alfa(0) * (Dir.X * temp.X));
                }
                if (Dir.Y * temp.Y != 0)
                {
                    Aff.Add_Gdl(_this.Aff[3 + k].Read_Gdl(0));
                    Aff.Add_Alfa(_this.Aff[3 + k].Read_Alfa(0) * (Dir.Y * temp.Y));
                }
                if (Dir.Z * temp.Z != 0)
                {
                    Aff.Add_Gdl(_this.Aff[3 + k].Read_Gdl(0));
                    Aff.Add_Alfa(_this.Aff[3 + k].Read_Alfa(0) * (Dir.Z * temp.Z));
                }
            }
        }
        /// <summary>
        /// Calcola le afferenze della rotazione del punto G del vertice.
        /// </summary>
        /// <param name="Dir">Direzione del spostamenti nella quale bisogna afferire.</param>
        /// <param name="Aff">Matrice per computare l'afferenza.</param>
        public void RotationalAfference(Vector3 Dir, AfferenceMatrix Aff)
        {
            Vertex v = this;

            // A rotation of G about Dir is expressed through rows 3, 4 and 5, weighted by Dir's
            // components. A zero Dir adds nothing, and a non-unit Dir scales the weights.
            if (Dir.X != 0)
            {
                Aff.Add_Gdl(v.Aff[3].Read_Gdl(0));
                Aff.Add_Alfa(v.Aff[3].Read_Alfa(0) * Dir.X);
            }
            if (Dir.Y != 0)
            {
                Aff.Add_Gdl(v.Aff[4].Read_Gdl(0));
                Aff.Add_Alfa(v.Aff[4].Read_Alfa(0) * Dir.Y);
            }
            if (Dir.Z != 0)
            {
                Aff.Add_Gdl(v.Aff[5].Read_Gdl(0));
                Aff.Add_Alfa(v.Aff[5].Read_Alfa(0) * Dir.Z);
            }
        }

        /// <summary>
        /// Serve per calcolare le afferenze dello spostamento di un punto per il Vertex in relazione al nodo di afferenza
        /// In seguito al nodo a cui è stato ruotato il vertex.
        /// </summary>
        /// <param name="_n">Nodo su cui vengono computate le afferenze.</param>
        /// <param name="Dir">Direzione in cui viene computate le afferenze.</param>
        /// <param name="aff">Matrice delle afferenze.</param>
        public void PointAfference(int IndVert, Node _n, Vector3 Dir, AfferenceMatrix aff, bool trasl, bool rotation)
        {
            Vertex v = this;
            // trasl and rotation switch the two halves on independently, so with both false
            // nothing is appended to aff.
            if (trasl)
            {
                if (Dir.X != 0)
                {

                    // Same translational rule as the other overload: entry 0 of row 0, 1 or 2,
                    // weighted by the matching Dir component.
                    aff.Add_Gdl(v.Aff[0].Read_Gdl(0));
                    aff.Add_Alfa(v.Aff[0].Read_Alfa(0) * Dir.X);

                }
                if (Dir.Y != 0)
                {

                    aff.Add_Gdl(v.Aff[1].Read_Gdl(0));
                    aff.Add_Alfa(v.Aff[1].Read_Alfa(0) * Dir.Y);

                }
                if (Dir.Z != 0)
                {

                    aff.Add_Gdl(v.Aff[2].Read_Gdl(0));
                    aff.Add_Alfa(v.Aff[2].Read_Alfa(0) * Dir.Z);

                }
            }
            if (rotation)
            {
                // The rotational half also needs IndVert above zero. For zero or below, the point
                // follows the translations only, whatever rotation says.
                if (IndVert > 0)
                {
                    Vector3 Z;
                    Vector3 temp;

                    for (int k = 0; k < 3; k++)
                    {
                        if (k == 0)
                        {
                            Z.X = 1.0f; Z.Y = 0.0f; Z.Z = 0.0f;
                        }
                        else if (k == 1)
                        {
                            Z.X = 0.0f; Z.Y = 1.0f; Z.Z = 0.0f;
                        }
                        else
                        {
                            Z.X = 0.0f; Z.Y = 0.0f; Z.Z = 1.0f;
                        }
                        // Same lever arm r = point − G and the same e_k × r products as the other
                        // overload, with each nonzero component product appended separately.
                        temp = Vector3.Cross(Z, _n.Point - v.G);

                        if (Dir.X * temp.X != 0)
                        {

                            aff.Add_Gdl(v.Aff[3 + k].Read_Gdl(0));

                            aff.Add_Alfa(v.Aff[3 + k].Read_Alfa(0) * (Dir.X * temp.X));

                        }
                        if (Dir.Y * temp.Y != 0)
                        {

                            aff.Add_Gdl(v.Aff[3 + k].Read_Gdl(0));

                            aff.Add_Alfa(v.Aff[3 + k].Read_Alfa(0) * (Dir.Y * temp.Y));

                        }
                        if (Dir.Z * temp.Z != 0)
                        {

                            aff.Add_Gdl(v.Aff[3 + k].Read_Gdl(0));

                            aff.Add_Alfa(v.Aff[3 + k].Read_Alfa(0) * (Dir.Z * temp.Z));

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calcola i coefficienti di afferenza dello spostamento del nodo n lungo la direzione a rispetto al punto G.
        /// </summary>
        /// <param name="n"></param>
        /// <param name="a"></param>
        /// <param name="Coeff"></param>
        public void FindAff_p_v(Node n, Vector3 a, ref double[] Coeff)
        {
            Vertex _this = this;
            // Coeff must have at least six entries; all six are set.
            for (int i = 0; i < 6; i++)
                Coeff[i] = 0;
            Vector3 r;
            // r is the lever arm from G to the node, so ComputeG must already have run.
            r.X = n.Point.X - _this.G.X;
            r.Y = n.Point.Y - _this.G.Y;
            r.Z = n.Point.Z - _this.G.Z;
            Coeff[0] = a.X;
            Coeff[1] = a.Y;
            Coeff[2] = a.Z;
            // Coeff[3..5] is r × a, which equals a·(e_k × r), the same weights PointAfference
            // gives the rotation rows. Example: a = (1,0,0) and r = (0,2,0) give Coeff =
            // (1,0,0,0,0,-2).
            Coeff[3] = -r.Z * a.Y + r.Y * a.Z;
            Coeff[4] = r.Z * a.X - r.X * a.Z;
            Coeff[5] = -r.Y * a.X + r.X * a.Y;
        }



        /// <summary>
        /// Calcola la massa dell'oggetto.
        /// </summary>
        public double GetMass()
        {
            Vertex _this = this;
            Collections _c = Model.GetIstance().Collections;
            double vol = GetVolume();
            // The material is read from the model templates by MaterialKey. If that template is
            // not a MasonryMaterial, the as cast yields null and reading w throws
            // NullReferenceException.
            MasonryMaterial mas = _c.Templates[_this.MaterialKey] as MasonryMaterial;
            // Mass is the weight vol·w divided by Operations.g. Example: vol = 2 and w = 18 with g
            // = 9.81 give about 3.67.
            return vol * mas.w / Operations.g;


        }

        /// <summary>
        /// Lumped mass matrix in the element's own degrees of freedom, built as for Solid
        /// (SolidOperations.ComputeMassforMatrix): GetMass on the three translations, plus |P/g|
        /// from the applied static loads; the rotations get no mass. Diagonal terms below 1e-5 of
        /// the largest are zeroed. The matrix is diagonal either way, so diagonal changes nothing.
        /// </summary>
        public void ComputeLocalMassfromSelfWeight(out Matrix LocalMass, bool diagonal)
        {
            double g = Operations.g;
            double m = GetMass();
            // The matrix has one row and one column per Aff row; only the first three diagonal
            // entries are set below.
            LocalMass = new Matrix(Aff.Count());
            // The loop stops at three or at Aff.Count(), whichever is smaller, so rotation rows
            // 3..5 receive no mass.
            for (int i = 0; i < Aff.Count() && i < 3; ++i)
            {
                LocalMass.SetReal(i, i, m);
                // P is optional: when it is null or has no entry i, the load term is skipped.
                // Example: m = 100, P[2] = -981 and g = 9.81 give a Z diagonal of 100 + 100 = 200.
                if (P != null && i < P.Length)
                    LocalMass.Incr(i, i, Math.Abs(P[i] / g));
            }

            // The cutoff is relative to the largest entry: with a largest entry of 200 the limit
            // is 0.002. A diagonal below it is set to exactly zero, so ComputeMaskM and AssembleM
            // skip that row.
            double Dmax = LocalMass.Maximum() * 1e-5;
            for (int i = 0; i < Aff.Count(); ++i)
            {
                if (Math.Abs(LocalMass.Read(i, i)) < Dmax)
                    LocalMass.SetReal(i, i, 0);
            }
        }

        /// <summary>
        /// Permette di computare la maschera della matrice di massa dell'elemento
        /// </summary>
        /// <param name="Mask"></param>
        public void ComputeMaskM(MaskMatrix Mask, bool diagonal)
        {
            Vertex v = this;

            Matrix m;
            // The local matrix is recomputed on every call, so it reflects the current P and
            // material.
            v.ComputeLocalMassfromSelfWeight(out m, diagonal);
            // Wherever the local entry is nonzero and both rows have entries, marks every pair of
            // global degrees of freedom reached through rows i and j. Read_Gdl is 1-based, hence
            // the -1.
            for (int i = 0; i < v.Aff.Count(); i++)
                for (int j = 0; j < v.Aff.Count(); j++)
                    if (v.Aff[i].N > 0 && v.Aff[j].N > 0 && m.Read(i, j) != 0)
                        for (int k = 0; k < v.Aff[i].N; k++)
                            for (int s = 0; s < v.Aff[j].N; s++)
                            {
                                int ii = v.Aff[i].Read_Gdl(k) - 1;
                                int jj = v.Aff[j].Read_Gdl(s) - 1;
                                Mask.Set(ii, jj);
                            }
        }

        public void AssembleM(SparseMatrix Mass, bool diagonal)
        {
            Vertex v = this;
            Collections _c = Model.GetIstance().Collections;

            Matrix m;
            v.ComputeLocalMassfromSelfWeight(out m, diagonal);
            // Same loops and skip condition as ComputeMaskM, so when both see the same local
            // matrix, each position summed here is one ComputeMaskM marks. Each global pair
            // receives the full local value m(i,j), and the Read_Alfa weights of the rows are not
            // read here.
            for (int i = 0; i < v.Aff.Count(); i++)
                for (int j = 0; j < v.Aff.Count(); j++)
                    if (v.Aff[i].N > 0 && v.Aff[j].N > 0 && m.Read(i, j) != 0)
                        for (int k = 0; k < v.Aff[i].N; k++)
                            for (int s = 0; s < v.Aff[j].N; s++)
                            {
                                int ii = v.Aff[i].Read_Gdl(k) - 1;
                                int jj = v.Aff[j].Read_Gdl(s) - 1;
                                Mass.Sum(ii, jj, m.Read(i, j));
                            }
        }


        /// <summary>
        /// Returns in n the unit in-plane normal of the edge between p1 and p2 of the triangle
        /// formed by NodeList keys 0, 1 and 2, turned to point away from the third corner. The
        /// incoming value of n is ignored.
        /// </summary>
        public void RiconosciNormale(Node p1, Node p2, ref Vector3 n, SortedList<int, Node> NodeList)
        {
            Vertex v = this;
            Vector3 v2, np, n3;
            // RiconosciVertice maps each node key to a corner number, and the switch expects 1, 2
            // or 3. Any other index leaves i, i2 and i3 at 0, so the lookup of key -1 throws
            // KeyNotFoundException.
            int index = v.RiconosciVertice(p1.Key);
            int index2 = v.RiconosciVertice(p2.Key);
            int i = 0, i2 = 0, i3 = 0;
            // NodeList is a SortedList indexed by key, so it must contain keys 0, 1 and 2. np is
            // the normal of the plane through those three corners.
            np = Vector3.Cross(NodeList[1].Point - NodeList[0].Point, NodeList[2].Point - NodeList[0].Point);
            // Each case picks the edge endpoints i and i2 and the remaining corner i3. The edge
            // direction is fixed for each pair whichever node came first, since the sign is
            // settled afterwards.
            switch (index)
            {
                case 1:
                    if (index2 == 2)
                    { i = 1; i2 = 2; i3 = 3; }
                    else
                    { i = 3; i2 = 1; i3 = 2; }
                    break;
                case 2:
                    if (index2 == 1)
                    { i = 1; i2 = 2; i3 = 3; }
                    else
                    { i = 3; i2 = 2; i3 = 1; }
                    break;
                case 3:
                    if (index2 == 2)
                    { i = 3; i2 = 2; i3 = 1; }
                    else
                    { i = 3; i2 = 1; i3 = 2; }
                    break;
            }
            v2 = NodeList[i2 - 1].Point - NodeList[i - 1].Point;
            // Crossing the edge with the plane normal gives a vector in the plane, perpendicular
            // to the edge. Example: corners (0,0,0), (1,0,0), (0,1,0) with p1 on corner 1 and p2
            // on corner 2 give np = (0,0,1), v2 = (1,0,0) and n = (0,-1,0).
            n = Vector3.Normalize(Vector3.Cross(v2, np));
            // In that example the dot product with the vector from p1's corner to the third corner
            // is -1, so n keeps pointing away from the triangle. A positive value flips it.
            if (Vector3.Dot(n, NodeList[i3 - 1].Point - NodeList[index - 1].Point) > 0)
                n *= -1;
        }

        /// <summary>
        /// End of class Vertex
        /// </summary>
    }
}
