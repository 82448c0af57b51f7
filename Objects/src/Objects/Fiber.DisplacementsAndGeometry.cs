using EventLoggerAndDebug;
using MatrixManager;
using Microsoft.Xna.Framework;
using Objects.ElementStates;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary.Matematics;

namespace Objects
{
    public partial class Fiber : ComputationalElement
    {
        #region Methods

        /// <summary>
        /// The following Method transforms the quad geometry with the calculated displacements (resulted form the analysis).
        /// </summary>
        /// <param name="ScaleFactor">The scale factor.</param>
        /// <param name="vectemp">The points of the quad in the initial configuration.</param>
        /// <returns>The points of the quad in the current  configuration (after the occurance of displacement).</returns>
        public Vector3[] DisplacementsCurrent(float ScaleFactor, Vector3[] vectemp, bool OnlyDispl = false)
        {
            Fiber q = this;

            var displacedPoints = new Vector3[4];

            Vector3 V1;
            V1 = new Vector3(Convert.ToSingle(q.Status.U[0]), Convert.ToSingle(q.Status.U[1]), Convert.ToSingle(q.Status.U[2]));

            Vector3 V2;
            V2 = new Vector3(Convert.ToSingle(q.Status.U[3]), Convert.ToSingle(q.Status.U[4]), Convert.ToSingle(q.Status.U[5]));

            V1 *= ScaleFactor;
            V2 *= ScaleFactor;

            if (OnlyDispl == false)
            {
                // Only the first four entries of vectemp are read, so the array must hold at least
                // four points.
                for (int j = 0; j <= 3; j++)
                {
                    displacedPoints[j] = vectemp[j];
                }
            }

            for (int j = 0; j <= 3; j++)
            {
                Vector3 offsetFromG;
                // The arm is taken from the undeformed point, so the shape is accurate only while
                // the rotations stay small.
                offsetFromG = vectemp[j] - q.G; //getting distance form G

                // Small-rotation rigid motion about G: translation U[0..2] plus the rotation
                // vector U[3..5] crossed with the arm from G. For example, with U =
                // (0,0,0,0,0,0.01), a point 2 along x from G moves 0.02 along y. When OnlyDispl is
                // true the slots start at zero, so only the offset is returned.
                displacedPoints[j] += V1 + Vector3.Cross(V2, offsetFromG);
            }

            return displacedPoints;
        }

        /// <summary>
        /// The following Method transforms the quad geometry with the calculated displacements (resulted form the analysis).
        /// </summary>
        /// <param name="ScaleFactor">The scale factor.</param>
        /// <param name="vectemp">The points of the quad in the initial configuration.</param>
        /// <returns>The points of the quad in the current  configuration (after the occurance of displacement).</returns>
        public Vector3 DisplacementsCurrent(float ScaleFactor, Vector3 vectemp, bool OnlyDispl = false)
        {
            Fiber q = this;
            return DisplacementsCurrent(q.Status, ScaleFactor, vectemp, OnlyDispl);
        }

        public Vector3 DisplacementsCurrent(FiberState Status, float ScaleFactor, Vector3 vectemp, bool OnlyDispl = false)
        {
            var fiber = this;
            Vector3 displacedPoint = new Vector3();

            Vector3 V1;
            V1 = new Vector3(Convert.ToSingle(Status.U[0]), Convert.ToSingle(Status.U[1]), Convert.ToSingle(Status.U[2]));

            Vector3 V2;
            V2 = new Vector3(Convert.ToSingle(Status.U[3]), Convert.ToSingle(Status.U[4]), Convert.ToSingle(Status.U[5]));



            if (OnlyDispl == false)
            {
                displacedPoint = vectemp;
            }


            // Unlike the array overload, the scale multiplies the rotation term as well as the
            // translation, and the lever arm is measured from the point passed in, whatever
            // OnlyDispl is.
            displacedPoint += ScaleFactor * (V1 + Vector3.Cross(V2, vectemp - fiber.G));

            return displacedPoint;
        }

        public Vector3[] VelocitiesCurrent(float ScaleFactor, Vector3[] vectemp, Vector V)
        {
            Fiber q = this;
            var TmpVelocities = q.GetVelocities(V);

            var pointVelocities = new Vector3[4];

            Vector3 V1;
            V1 = new Vector3(Convert.ToSingle(TmpVelocities[0]), Convert.ToSingle(TmpVelocities[1]), Convert.ToSingle(TmpVelocities[2]));

            Vector3 V2;
            V2 = new Vector3(Convert.ToSingle(TmpVelocities[3]), Convert.ToSingle(TmpVelocities[4]), Convert.ToSingle(TmpVelocities[5]));

            V1 *= ScaleFactor;
            V2 *= ScaleFactor;


            for (int j = 0; j <= 3; j++)
            {
                Vector3 offsetFromG;
                offsetFromG = vectemp[j] - q.G; //getting distance form G

                // The same rigid-body field as for displacements, using velocity components; the
                // value is the point's velocity, not a new position.
                pointVelocities[j] = V1 + Vector3.Cross(V2, offsetFromG);
            }

            return pointVelocities;
        }

        public Vector3[] AccelerationsCurrent(float ScaleFactor, Vector3[] vectemp, Vector A)
        {
            Fiber q = this;
            var TmpAccelerations = q.GetAccelerations(A);

            var pointAccelerations = new Vector3[4];

            Vector3 V1;
            V1 = new Vector3(Convert.ToSingle(TmpAccelerations[0]), Convert.ToSingle(TmpAccelerations[1]), Convert.ToSingle(TmpAccelerations[2]));

            Vector3 V2;
            V2 = new Vector3(Convert.ToSingle(TmpAccelerations[3]), Convert.ToSingle(TmpAccelerations[4]), Convert.ToSingle(TmpAccelerations[5]));

            V1 *= ScaleFactor;
            V2 *= ScaleFactor;


            for (int j = 0; j <= 3; j++)
            {
                Vector3 offsetFromG;
                offsetFromG = vectemp[j] - q.G; //getting distance form G

                // Same field built from the accelerations; the angular-acceleration cross the arm
                // is included, but no centripetal term from the angular velocity is added.
                pointAccelerations[j] = V1 + Vector3.Cross(V2, offsetFromG);
            }

            return pointAccelerations;
        }

        public Vector3 DisplacementsCurrent(float ScaleFactor, Vector3 vectemp, int IndPoint , bool OnlyDispl = false)
        {
            var fiber = this;
            Vector3 displacedPoint = new Vector3();

            Vector3 V1;
            V1 = new Vector3(Convert.ToSingle(fiber.Status.U[0]), Convert.ToSingle(fiber.Status.U[1]), Convert.ToSingle(fiber.Status.U[2]));

            Vector3 V2;
            V2 = new Vector3(Convert.ToSingle(fiber.Status.U[3]), Convert.ToSingle(fiber.Status.U[4]), Convert.ToSingle(fiber.Status.U[5]));
                       
           
            if(OnlyDispl == false)
            {
                displacedPoint = vectemp;
            }


            // IndPoint is not used; the result depends only on vectemp and the stored state.
            displacedPoint += ScaleFactor * (V1 + Vector3.Cross(V2, vectemp - fiber.G));

            return displacedPoint;
        }

        public Vector3 VelocitiesCurrent(float ScaleFactor, Vector3 vectemp, int IndPoint)
        {
            var fiber = this;
            Vector3 V1 = new Vector3(Convert.ToSingle(fiber.Status.V[0]), Convert.ToSingle(fiber.Status.V[1]), Convert.ToSingle(fiber.Status.V[2]));
            Vector3 V2 = new Vector3(Convert.ToSingle(fiber.Status.V[3]), Convert.ToSingle(fiber.Status.V[4]), Convert.ToSingle(fiber.Status.V[5]));
            // Reads Status.V directly rather than going through GetVelocities, so it reflects
            // whatever velocity the state last held.
            return ScaleFactor * (V1 + Vector3.Cross(V2, vectemp - fiber.G));
        }

        public bool SetGeometry4(ref SortedList<int, Node> Nodi, bool ShowAlert = true)
        {
            Fiber q = this;

            // Diago[0] joins nodes 0 and 2, and Diago[1] joins nodes 1 and 3. Length must already
            // be filled in by the caller, because this method does not compute the sides.
            q.Diago[0] = Operations.DistanceBetween(Nodi[0].Point, Nodi[2].Point);
            q.Diago[1] = Operations.DistanceBetween(Nodi[1].Point, Nodi[3].Point);

            //Get the Cosinus of the four inside angles
            ///The angle between the lato1(1-2) and lato4(1-4) is in [0]
            q.Cos[0] = (Math.Pow(q.Length[0], 2) + Math.Pow(q.Length[3], 2) - Math.Pow(q.Diago[1], 2)) / (2 * q.Length[0] * q.Length[3]);
            ///The angle between the lato1(1-2) and lato2(2-3) is in [1]
            q.Cos[1] = (Math.Pow(q.Length[0], 2) + Math.Pow(q.Length[1], 2) - Math.Pow(q.Diago[0], 2)) / (2 * q.Length[0] * q.Length[1]);
            ///The angle between the lato2(2-3) and lato3(3-4) is in [2] 
            q.Cos[2] = (Math.Pow(q.Length[1], 2) + Math.Pow(q.Length[2], 2) - Math.Pow(q.Diago[1], 2)) / (2 * q.Length[1] * q.Length[2]);
            ///The angle between the lato4(1-4) and lato3(3-4) is in [3] 
            q.Cos[3] = (Math.Pow(q.Length[2], 2) + Math.Pow(q.Length[3], 2) - Math.Pow(q.Diago[0], 2)) / (2 * q.Length[2] * q.Length[3]);

            //Get the Sinus of the four inside angles
            /// the Sinus computed on cosinus (will return only Positive Sinus)
            q.Sin[0] = Math.Pow(1 - Math.Pow(q.Cos[0], 2), 0.5);
            // Law of cosines. Cos is divided by side products, so a zero-length side gives an
            // infinite or NaN value. Because the sines come from sqrt(1 - cos²), they are never
            // negative, and a cosine pushed just past ±1 by rounding gives NaN.
            q.Sin[1] = Math.Pow(1 - Math.Pow(q.Cos[1], 2), 0.5);
            q.Sin[2] = Math.Pow(1 - Math.Pow(q.Cos[2], 2), 0.5);
            q.Sin[3] = Math.Pow(1 - Math.Pow(q.Cos[3], 2), 0.5);


            //Compute the new points of the quad (bending due to face normal)
            Vector3 tmpNPlane, tmpN1, tmpN2, tmpInt = new Vector3();
            Vector4 tmpIntP1, tmpIntP2, tmpIntNor;
            Ray tmpRay;
            int s1;

            // Each fiber has four vertex.
            // Identifies two triples as succesive quad vectors
            // _1 _2 _3 _4 _1 _5
            for (int i = 0; i < 4; i++)
            {       // Build a triple identifying a triangle and computes the middle plane of the triangle
                
                // Identifies the vertex
                if (i == 3)
                {
                    // Wraps the last edge (3 to 0) back to the first node, closing the outline.
                    s1 = 0;
                }
                else
                {
                    s1 = i + 1;
                }

                // Get the fiber vector connecting the two nodes:
                tmpNPlane = Vector3.Normalize(Nodi[s1].Point - Nodi[i].Point);

                // Identifies the normalized normal for the triangle formed by two vertex and the normal of the quad
                
                // Midle plane of the face formed by the two nodes and the quad normal
                tmpIntP1 = Operations.GetPlane(Nodi[i].Point, Nodi[s1].Point, Nodi[i].Point + q.Normal);
                Vector3 tmpP1v = new Vector3(tmpIntP1.X, tmpIntP1.Y, tmpIntP1.Z);
                // Midle plane of the face formed by the two nodes and an artificial third point
                tmpIntP2 = Operations.GetPlane(Nodi[i].Point, Nodi[s1].Point, Nodi[s1].Point + q.Normal);
                tmpN2 = new Vector3(tmpIntP2.X, tmpIntP2.Y, tmpIntP2.Z);

                // Evaluate the  mean orthogonal normal to the triangle axis (between _i and _s1) and the quad normal
                if (Vector3.Dot(tmpP1v, tmpN2) <= -1) // N and N2 have opposite directions
                {
                    tmpN2 = tmpN2 * (-1); // Revert the mean orthogonal normal to the triangle axis direction
                }

                   // If tmpP1v and tmpN2 cancel exactly, normalizing the zero vector gives NaN.
                   tmpN1 = Vector3.Normalize(tmpP1v + tmpN2); // identifica la perpendicolare mediata ai lati del triangolo

                   // Identifies the plane passing throug _i centre and have tmpN1 as normal
                   tmpIntNor = Operations.GetPlane(Nodi[i].Point, tmpN1);

                    // Identifies the intersaction normal to be used in computing the nodes of the quad
                    q.NInt[i] = Vector3.Cross(tmpN1, tmpNPlane);

                 
                //Build the vertex of the quad-original, external geometry 
                /// Quad is oriented following the vertex sequence 1-2-3-4
                if (i == 0 || i == 3)
                {
                    // Edges 0 and 3 start their face at node i, while edges 1 and 2 start at s1.
                    // This keeps each face winding consistent with the 1-2-3-4 order. The offsets
                    // put the inner and outer faces half the thickness away along the normal.
                    q.VInt[i, 0] = Nodi[i].Point - Vector3.Multiply(q.Normal , q.Thickness / 2); ; //First Vertex of internal plan--1--2--3    Start from N1 -
                    q.VInt[i, 1] = Nodi[s1].Point - Vector3.Multiply(q.Normal, q.Thickness / 2);   // Second Vertex of internal plan--5--6--7   Start from N2
                    q.VInt[i, 2] = Nodi[s1].Point + Vector3.Multiply(q.Normal, q.Thickness / 2);   // Third Vertex of external plan--11--10--9  Start From N2
                    q.VInt[i, 3] = Nodi[i].Point + Vector3.Multiply(q.Normal, q.Thickness / 2); ;  // Fourth Vertex of external plan--4--8--12  Start from N1-
                }
                else
                {
                    q.VInt[i, 0] = Nodi[s1].Point - Vector3.Multiply(q.Normal, q.Thickness / 2);
                    q.VInt[i, 1] = Nodi[i].Point - Vector3.Multiply(q.Normal, q.Thickness / 2);
                    q.VInt[i, 2] = Nodi[i].Point + Vector3.Multiply(q.Normal, q.Thickness / 2);

                    q.VInt[i, 3] = Nodi[s1].Point + Vector3.Multiply(q.Normal, q.Thickness / 2);
                }

                //Identify the new points of the quad = the point of intersection between the rays starting from the corners bending them toward the normal of the quad - BENDING THE QUAD.
                for (int j = 0; j < 4; j++)
                {
                    //the ray is piercing the segment...
                    tmpRay = new Ray(q.VInt[i, j], tmpN1);

                    if (Operations.FindIntersectionRayAndPlane(tmpIntNor, tmpRay, out tmpInt))
                    {
                        // Each corner is projected along tmpN1 onto the bisecting plane through
                        // node i. If the intersection fails, the unprojected corner is kept and
                        // only a log entry is written.
                        q.VInt[i, j] = tmpInt; //the point of intersection became the vertex of the triangle...
                    }
                    else
                    {
                        Logger.Log(string.Concat("Error in FiberOperations>SetGeometry: Unable to find point on midle plane of fiber's lateral face. " +
                                                        "Ray{", tmpRay.ToString(), "}, Plane{", tmpIntNor.ToString(), "}"), DebugLevel.Error);
                    }
                }
            }

            // Compute the fiber Reference system:
            q.ReferenceSystem.e1 = Nodi[1].Point - Nodi[0].Point;                  //vector joining the points n-1 and n-2
            q.ReferenceSystem.e1 = Vector3.Normalize(q.ReferenceSystem.e1);        //unit vector --- Ok ---
            // e3 is the normal of the plane through nodes 0, 1 and 2; e2 completes a right-handed
            // frame. If the nodes are collinear or coincident, the normalizing steps give NaN.
            q.ReferenceSystem.e3 = Vector3.Cross(q.ReferenceSystem.e1, Nodi[2].Point - Nodi[0].Point); //vector version n1->n3
            q.ReferenceSystem.e3 = Vector3.Normalize(q.ReferenceSystem.e3);        //unit vector  --- Ok ---
            q.ReferenceSystem.e2 = Vector3.Cross(q.ReferenceSystem.e3, q.ReferenceSystem.e1);

            q.ReferenceSystem.Origin = Nodi[0].Point;

           // Check for degeneration:
           // Seek a pair of compenetrating edge
            bool tmpFlDeg = false;
            // Nodes are mapped into the local frame before projecting to 2D, so the crossing test
            // works in the fibre's own plane. A crossing between segments 0-1 and 2-3 marks the
            // outline as self-intersecting.
            if (Operations.TestIntersectionBetweenSegments(Operations.GetVector2FromVector3(q.ReferenceSystem.GetVector3InLocalReferenceSystem(Nodi[0].Point), UtilityLibrary.Tipi.ViewDirectionEnum.View3D),  
                                                            Operations.GetVector2FromVector3(q.ReferenceSystem.GetVector3InLocalReferenceSystem(Nodi[1].Point), UtilityLibrary.Tipi.ViewDirectionEnum.View3D),
                                                            Operations.GetVector2FromVector3(q.ReferenceSystem.GetVector3InLocalReferenceSystem(Nodi[2].Point), UtilityLibrary.Tipi.ViewDirectionEnum.View3D),
                                                            Operations.GetVector2FromVector3(q.ReferenceSystem.GetVector3InLocalReferenceSystem(Nodi[3].Point), UtilityLibrary.Tipi.ViewDirectionEnum.View3D)))
            {
                tmpFlDeg = true;
                if (ShowAlert == true)
                {                    
                    // This is a modal WPF dialog, so callers running off the UI thread or in batch
                    // work should pass ShowAlert = false.
                    MessageBoxWindow.Show("Warning: Fiber is degenerated!", UtilityLibrary.Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxResult.OK, 0d, 0d);
                }
            }

            //Compute G
            q.ComputeG(Nodi);

            // Even a degenerate fibre gets G and its full geometry. The returned flag is the only
            // signal that it is degenerate.
            return tmpFlDeg;
        }

        public bool SetGeometry3(ref SortedList<int, Node> Nodi, bool ShowAlert = true)
        {
            Fiber q = this;

            //Get the (sides|diagonals) of the quad
            // sides of the triangle
            q.Length[0] = Operations.DistanceBetween(Nodi[0].Point, Nodi[1].Point);
            q.Length[1] = Operations.DistanceBetween(Nodi[1].Point, Nodi[2].Point);
            q.Length[2] = Operations.DistanceBetween(Nodi[2].Point, Nodi[0].Point);
            // Length[3] is 0 so that code shared with quads sees a zero fourth side for a
            // triangle.
            q.Length[3] = 0; //triangle...
            // Any side below ToleranceNode returns false before Cos, Sin, VInt, the frame and G
            // are updated, leaving earlier values in place. false also comes back on success, so
            // the result cannot tell the two apart.
            if (q.Length[0] < Operations.ToleranceNode) return false;
            if (q.Length[1] < Operations.ToleranceNode) return false;
            if (q.Length[2] < Operations.ToleranceNode) return false;

            //Get the Cosinus of the three inside angles
            // the cosine of the angle connecting _0-_1-_2 - opposite side is _01
            q.Cos[0] = (Math.Pow(q.Length[0], 2) + Math.Pow(q.Length[2], 2) - Math.Pow(q.Length[1], 2)) / (2 * q.Length[0] * q.Length[2]);
            
            // the cosine of the angle connecting _1-_2-_0 - opposite side is _12
            q.Cos[1] = (Math.Pow(q.Length[0], 2) + Math.Pow(q.Length[1], 2) - Math.Pow(q.Length[2], 2)) / (2 * q.Length[0] * q.Length[1]);
            
            // the cosine of the angle connecting _2-_0-_1 - opposite side is _20
            q.Cos[2] = (Math.Pow(q.Length[1], 2) + Math.Pow(q.Length[2], 2) - Math.Pow(q.Length[0], 2)) / (2 * q.Length[1] * q.Length[2]);
            
            //Get the Sinus of the three inside angles
            // the sinus obtained from cosine
            q.Sin[0] = Math.Pow(1 - Math.Pow(q.Cos[0], 2), 0.5);
            q.Sin[1] = Math.Pow(1 - Math.Pow(q.Cos[1], 2), 0.5);
            q.Sin[2] = Math.Pow(1 - Math.Pow(q.Cos[2], 2), 0.5);


            //Compute the new points of the quad (bending due to face normal)
            Vector3 tmpNPlane, tmpN1, tmpN2, tmpInt = new Vector3();
            Vector4 tmpIntP1,  tmpIntP2, tmpIntNor;
            Ray tmpRay;
            int s1;

            // Each fiber has three vertices.
            // Identify two triples as succesive quad vertices
            // _0 _1 _2 _0 
            // Compute the artificial third point of a triangle formed by the first two vertices of the original fiber and the normal of the fiber.

            for (int k = 0; k < 3; k++)
            {   // Build a triple identifying a triangle and computes the midle plane of the triangle
                // s1 = index of the third point 
                if (k == 2) // s1 is the first vertex
                {                    
                    // Wraps the last edge (2 to 0) back to node 0.
                    s1 = 0;
                }
                else
                {                    
                    s1 = k + 1;
                }

                // Get the fiber vector connecting the two nodes:
                tmpNPlane = Vector3.Normalize(Nodi[s1].Point - Nodi[k].Point);

                // Identify the normalized normal for the triangle formed by two vertex and the normal of the quad
                // Middle plane of the face formed by the two nodes and the quad normal
                tmpIntP1 = Operations.GetPlane(Nodi[k].Point, Nodi[s1].Point, Nodi[k].Point + q.Normal);
                Vector3 tmpP1v = new Vector3(tmpIntP1.X, tmpIntP1.Y, tmpIntP1.Z);
                
                // Middle plane of the face formed by the two nodes and an artificial third point
                tmpIntP2 = Operations.GetPlane(Nodi[k].Point, Nodi[s1].Point, Nodi[s1].Point + q.Normal);
                tmpN2 = new Vector3(tmpIntP2.X, tmpIntP2.Y, tmpIntP2.Z);

                // Evaluate the  mean orthogonal normal to the triangle axis (between _k and _s1) and the quad normal
                if (Vector3.Dot(tmpP1v, tmpN2) <= -1) // N and N2 have opposite directions
                {
                    tmpN2 = tmpN2 * (-1); // Revert the mean orthogonal normal to the triangle axis direction
                }

                tmpN1 = Vector3.Normalize(tmpP1v + tmpN2); // identifica la perpendicolare mediata ai lati del triangolo

                // Identify the plane passing throug _k centre and have tmpN1 as normal
                tmpIntNor = Operations.GetPlane(Nodi[k].Point, tmpN1);

                // Identify the intersaction normal to be used in computing the nodes of the quad
                q.NInt[k] = Vector3.Cross(tmpN1, tmpNPlane);

                                        
                //Build the vertex of the quad-original, external geometry 
                /// Quad is oriented following the vertex sequence _k _s1 junctionpoint0
                if (k == 0 || k == 2)
                {
                    q.VInt[k, 0] = Nodi[k].Point - Vector3.Multiply(q.Normal, q.Thickness / 2);      //First Vertex of internal plan = _k
                    q.VInt[k, 1] = Nodi[s1].Point - Vector3.Multiply(q.Normal, q.Thickness / 2);     // Second Vertex of internal plan = _s1 
                    q.VInt[k, 2] = Nodi[s1].Point + Vector3.Multiply(q.Normal, q.Thickness / 2);      // Third Vertex of external plan 
                    q.VInt[k, 3] = Nodi[k].Point + Vector3.Multiply(q.Normal, q.Thickness / 2);       // Fourth Vertex of external plan = junction point
                }
                else
                {
                    q.VInt[k, 0] = Nodi[s1].Point - Vector3.Multiply(q.Normal, q.Thickness / 2); //First Vertex of internal plan 
                    q.VInt[k, 1] = Nodi[k].Point - Vector3.Multiply(q.Normal, q.Thickness / 2); ; // Second Vertex of internal plan = _k
                    q.VInt[k, 2] = Nodi[k].Point + Vector3.Multiply(q.Normal, q.Thickness / 2); // Third Vertex of external plan = junction point

                    q.VInt[k, 3] = Nodi[s1].Point + Vector3.Multiply(q.Normal, q.Thickness / 2); // Fourth Vertex of external plan  = _s1    									 
                }

                //Identify the new points of the quad = the point of intersection between the rays starting from the corners bending them toward the normal of the quad - BENDING THE QUAD.
                for (int j = 0; j < 4; j++)
                {
                     
                    tmpRay = new Ray(q.VInt[k, j], tmpN1);                              //the ray is piercing the segment...
                     
                    if (Operations.FindIntersectionRayAndPlane(tmpIntNor, tmpRay, out tmpInt))
                    {
                        q.VInt[k, j] = tmpInt; //the point of intersection became the vertex of the triangle...
                    }
                    else
                    {
                        Logger.Log(string.Concat("Error in FiberOperations>SetGeometry: Unable to find point on midle plane of fiber's lateral face. " +
                                                    "Ray{", tmpRay.ToString(), "}, Plane{", tmpIntNor.ToString(), "}"), DebugLevel.Error);
                    }
                }
            }

            //FIBERS are counterclockwise  oriented

            for (int j = 0; j < 4; j++)
            {
                // The triangle has only three lateral faces, so face 3 duplicates face 2. This
                // lets consumers always iterate four faces.
                q.VInt[3, j] = q.VInt[2, j];
            }

            //Compute the fiber Reference system:
            q.ReferenceSystem.e1 = Nodi[1].Point - Nodi[0].Point; //vector joining the points n-1 and n-2
            q.ReferenceSystem.e1 = Vector3.Normalize(q.ReferenceSystem.e1); //unit vector --- Ok ---
            q.ReferenceSystem.e3 = Vector3.Cross(q.ReferenceSystem.e1, Nodi[2].Point - Nodi[0].Point); //vector version n1->n3
            q.ReferenceSystem.e3 = Vector3.Normalize(q.ReferenceSystem.e3); //unit vector  --- Ok ---
            q.ReferenceSystem.e2 = Vector3.Cross(q.ReferenceSystem.e3, q.ReferenceSystem.e1);

            q.ReferenceSystem.Origin = Nodi[0].Point;

            //Compute G
            Vector3[] tmpP = new Vector3[3];
            for (int i = 0; i < 3; i++)
            {
                tmpP[i] = Nodi[i].Point;
            }

            // G is computed here from the three corners directly, while the quad path calls
            // ComputeG with the node list.
            q.G = Operations.ComputeG(tmpP);

            return false;
        }

        /// <summary>
        /// Gets the mass.
        /// </summary>
        /// <returns>System.Double.</returns>
        public double GetMass()
        {
            var Model = ModelLibrary.Model.GetIstance();
            var q = this;
            double Vol = q.GetVolume();
            // Assumes the template at MaterialKey is a MasonryMaterial; any other type makes the
            // cast null and throws on w.
            var pp = Model.Collections.Templates[q.MaterialKey] as Objects.Material.MasonryMaterial;
            // Mass is volume times w, so w must be a mass per unit volume in the model's units.
            return Vol * pp.w;
        }

        /// <summary>
        /// Gets the volume.
        /// </summary>
        /// <returns>System.Double.</returns>
        public double GetVolume()
        {
            var q = this;
            var VX = new double[4];
            var VY = new double[4];

            VX[0] = -q.Length[0] / 2;
            VY[0] = 0;

            VX[1] = q.Length[0] / 2;
            VY[1] = 0;

            // The outline is rebuilt in 2D from the side lengths and corner angles, with side 0
            // centred on the x axis, so the area does not depend on node positions. For example, a
            // unit square with Cos = 0 and Sin = 1 gives (-0.5,0), (0.5,0), (0.5,1), (-0.5,1), for
            // an area of 1.
            VX[2] = q.Length[0] / 2 - q.Length[1] * q.Cos[1];
            VY[2] = q.Length[1] * q.Sin[1];

            // For a triangle, Length[3] is 0, so point 3 collapses onto point 0. The result is
            // then the triangle between points 0, 1 and 2. In the triangle path, Cos[1] is the
            // angle at node 1, which matches its use for point 2.
            VX[3] = -q.Length[0] / 2 + q.Length[3] * q.Cos[0];
            VY[3] = q.Length[3] * q.Sin[0];

            // The final flag asks Area for an absolute value, so the winding of the points does
            // not affect the volume.
            double Area = Operations.Area(VX[0], VY[0], VX[1], VY[1], VX[2], VY[2], VX[3], VY[3], true); //solo positiva
            VX = null;
            VY = null;

            return q.Thickness * Area;
        }

        #endregion
    }
}
