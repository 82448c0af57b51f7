using System;
using TriangleNet;
using TriangleNet.Data;
using TriangleNet.Geometry;
using TriangleNet.IO;
using TriangleNet.Tools;



namespace SectionBuilderCore

{
  public class MeshMaker
    { 
 /// <summary>
        /// Computes the constrained Delaunay triangulation of the input
        /// geometry. 
        /// </summary>
        /// <remarks>
        /// If the input contains duplicate points, the result is undefined!
        /// </remarks>
        /// <param name="input">Input geometry.</param>
        /// <returns></returns>
        public Mesh Triangulate(
            InputGeometry input,
            bool ConformingDelaunay,
            bool SweepLine,
            bool ParamQualityChecked,
            bool ParamConvexChecked,
            double MinAngle,
            double MaxAngle,
            double MaxArea)
        {
            // Each call builds a fresh mesh, so behaviour flags never carry over from an earlier
            // triangulation.
            Mesh mesh = new Mesh();
            if (ConformingDelaunay) mesh.Behavior.ConformingDelaunay = true;
            if (SweepLine) mesh.Behavior.Algorithm = TriangulationAlgorithm.SweepLine;
            if (ParamQualityChecked)
            {
                mesh.Behavior.Quality = true;
                mesh.Behavior.MinAngle = MinAngle;
                // A MaxAngle of 180 or more leaves the library's own maximum-angle setting in
                // place.
                if (MaxAngle < 180) mesh.Behavior.MaxAngle = MaxAngle;
                mesh.Behavior.MaxArea = MaxArea;
            }
 
            if (ParamConvexChecked)mesh.Behavior.Convex   = true;

            // Any exception from the triangulation is passed on to the caller, so no partial
            // mesh is returned.
            mesh.Triangulate(input);
            return mesh;
        }

    }
}
