/*
 * Lets the 2D boolean operation work on polygons lying in a plane in 3D space. The constructor
 * builds a transform that maps the plane into a frame where it lies at constant z, and a second
 * transform that lifts 2D points at z = 0 back onto the plane. The ToOperand extensions use the
 * first transform to flatten 3D polygons into operands. Set must run before triangles, Contains or
 * polygs, because each of them reads the PolygBoolean it creates; Set also maps that result's
 * vertices back to 3D.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaZo.PolygBoolean
{
    public class PolygBoolean3D
    {
        Point3d pnormal;
        PolygBoolean pb;
        internal Transform3d _transf3dto2d;
        internal Transform3d _transf2dto3d;
        List<Point3d> _vertices;
        public List<Point3d> vertices
        {
            get { return _vertices; }
            private set { _vertices = value; }
        }
        public List<Three<int>> triangles
        {
            get { return pb.triangles; }
        }
        public void Set(Operator op)
        {
            pb = new PolygBoolean(op);
            this.vertices = new List<Point3d>();
            foreach(var v in pb.vertices)
            {
                vertices.Add(v.tr3d(0) * _transf2dto3d);
            }
        }
        public PolygBoolean3D(Point3d normal, Point3d p)
        {
            pnormal = normal;
            _transf3dto2d = normal.ToTransf2d();
            // The z of p in the flattened frame is the plane's offset; translating by it first
            // puts z = 0 points at the plane's depth before the inverse transform returns them to
            // 3D.
            var pCoord = (p * _transf3dto2d).z;
            _transf2dto3d = Transform3d.translation(0, 0, pCoord) * _transf3dto2d.inverse();
        }
        
        public PolygBoolean3D(Polyg3d polyg)
            : this(new Plane(polyg).normal, polyg[0])
        {
        }
        
         
        public Transform3d transf3dto2d { get { return _transf3dto2d; } }
        public Transform3d transf2dto3d { get { return _transf2dto3d; } }
        
        public bool Contains(Point3d p)
        {
            return pb.Contains((p * transf3dto2d).tr2d());
        }

        public IEnumerable<Polyg3d> polygs
        {
            get
            {
                foreach(var polyg in pb.polygs)
                {
                    yield return polyg.tr3d(0) * transf2dto3d;
                }
            }
        }
    }
    public static class PolygBooleanStatic
    {
        public static Operand ToOperand(this Polyg2d polyg)
        {
            var op = new Operand();
            op._polygons.Add(polyg); 
            return op;
        }
        public static Operand ToOperand(this IEnumerable<Polyg2d> polygs)
        {
            var op = new Operand();
            foreach(var polyg in polygs)
            {
                op._polygons.Add(polyg); 
            }
            return op;
        }
        /// <summary>
        /// The same PolygBoolean3D must be used here and for Set, so that the operands and the
        /// results share one 2D frame.
        /// </summary>
        public static Operand ToOperand(this Polyg3d polyg, PolygBoolean3D pb)
        {
            return (polyg * pb._transf3dto2d).tr2d().ToOperand();
        }
        public static Operand ToOperand(this IEnumerable<Polyg3d> polygs, PolygBoolean3D pb)
        {
            var op = new Operand();
            foreach (var polyg in polygs)
            {
                op._polygons.Add((polyg * pb._transf3dto2d).tr2d());
            }
            return op;
        }
    }
}
