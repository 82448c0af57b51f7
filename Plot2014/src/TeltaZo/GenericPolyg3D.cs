namespace TeltaZo
{
    /// <summary>
    /// Planar region in 3D: an outline with holes stored as a 2D polygon in its own plane, plus the
    /// transforms that map points into that plane and back out.
    /// </summary>
    public class GenericPolyg3D
    {
        GenericPolyg polyg2d;
        Point3d normalVector;
        Transform3d toPlane;
        Transform3d fromPlane;

        /// <summary>
        /// Only sets up an empty 2D polygon; the plane and transforms are left at their defaults
        /// until a public constructor fills them.
        /// </summary>
        internal GenericPolyg3D()
        {
            polyg2d = new GenericPolyg();
        }

        /// <summary>
        /// Builds the plane from its normal and one point on it, with no outline yet.
        /// </summary>
        public GenericPolyg3D(Point3d normal, Point3d p)
            : this()
        {
            normalVector = normal;
            toPlane = Plot2014.DeploymentEventArgs.ProcessPane(normal);
            // z is the plane's offset along the normal, read from p after it has been mapped into
            // plane coordinates; every point on the plane shares this value.
            double z = Plot2014.SolutionTree.ProcessPane(Plot2014.Pciture.ProcessPane(p, toPlane));
            // The way back is built from a shift by (0, 0, z) and the inverse of toPlane, so a 2D
            // point set at z = 0 lands back on the original plane.
            fromPlane = Plot2014.ToolbarScope.ProcessPane(Plot2014.XmlFileEditor.ProcessPane(0, 0, z), Plot2014.BuilderResolver.ProcessPane(toPlane));
        }

        /// <summary>
        /// Takes the plane from the polygon itself and its first vertex, then adds the polygon as
        /// the outline.
        /// </summary>
        public GenericPolyg3D(Polyg3d polyg)
            : this(Plot2014.RegistrySerializer.ProcessPane(new Plane(polyg)), Plot2014.StoreService.ProcessPane(polyg, 0))
        {
            Plot2014.SymbolContext.ProcessPane(polyg2d, Plot2014.ContextManager.ProcessPane(Plot2014.EmulatorConverter.ProcessPane(polyg, toPlane)));
        }

        /// <summary>
        /// Copies the 2D polygon and both transforms so the copy can change without touching gp;
        /// normalVector is not carried over.
        /// </summary>
        public GenericPolyg3D(GenericPolyg3D gp)
        {
            polyg2d = new GenericPolyg(gp.polyg2d);
            toPlane = Plot2014.ResourceLayout.ProcessPane(gp.toPlane);
            fromPlane = Plot2014.ResourceLayout.ProcessPane(gp.fromPlane);
        }

        public Transform3d transf3dto2d
        {
            get { return toPlane; }
        }

        public Transform3d transf2dto3d
        {
            get { return fromPlane; }
        }

        /// <summary>
        /// Points are mapped into the plane before they are added, so the polygon should lie on
        /// this plane; any out-of-plane part is dropped along with the third coordinate.
        /// </summary>
        public void Add(Polyg3d polyg, bool isHole = false)
        {
            Plot2014.ProcessService.JoinAction(polyg2d, Plot2014.ContextManager.ProcessPane(Plot2014.EmulatorConverter.ProcessPane(polyg, toPlane)), isHole);
        }

        public void AddPolyg(Polyg3d polyg)
        {
            Plot2014.SymbolContext.ProcessPane(polyg2d, Plot2014.ContextManager.ProcessPane(Plot2014.EmulatorConverter.ProcessPane(polyg, toPlane)));
        }

        public void AddHole(Polyg3d polyg)
        {
            Plot2014.ProcessService.JoinAction(polyg2d, Plot2014.ContextManager.ProcessPane(Plot2014.EmulatorConverter.ProcessPane(polyg, toPlane)), true);
        }

        public static GenericPolyg3D operator +(GenericPolyg3D p, Polyg3d pol)
        {
            GenericPolyg3D PolygRes = Plot2014.DeviceSettings.ProcessPane(p);
            Plot2014.NodeEditor.ProcessPane(PolygRes, pol);
            return PolygRes;
        }

        public static GenericPolyg3D operator -(GenericPolyg3D p, Polyg3d pol)
        {
            GenericPolyg3D PolygRes = Plot2014.DeviceSettings.ProcessPane(p);
            Plot2014.RegistryInvoker.ProcessPane(PolygRes, pol);
            return PolygRes;
        }

        /// <summary>
        /// Intersection. Each operand's own holes go in on the same side as its outlines, and
        /// all operands are closed paths under the non-zero fill rule.
        /// </summary>
        public static GenericPolyg3D operator &(GenericPolyg3D gp1, GenericPolyg3D gp2)
        {
            ClipperLib.Clipper clpr = Plot2014.ConfigSettings.ProcessPane(0);
            bool ok1 = Plot2014.QueueInvoker.ProcessPane(clpr, gp1.polyg2d.Outlines, ClipperLib.PolyType.ptSubject, true);
            bool ok2 = Plot2014.QueueInvoker.ProcessPane(clpr, gp1.polyg2d.Holes, ClipperLib.PolyType.ptSubject, true);
            bool ok3 = Plot2014.QueueInvoker.ProcessPane(clpr, gp2.polyg2d.Outlines, ClipperLib.PolyType.ptClip, true);
            bool ok4 = Plot2014.QueueInvoker.ProcessPane(clpr, gp2.polyg2d.Holes, ClipperLib.PolyType.ptClip, true);
            System.Collections.Generic.List<System.Collections.Generic.List<ClipperLib.IntPoint>> solution = Plot2014.ConfigTable.ProcessPane();
            System.Collections.Generic.List<bool> isolatedPolygons = Plot2014.NetworkScope.ProcessPane();
            // The success flag is not checked; on failure the result is built from whatever the
            // solution lists hold.
            bool succeeded = Plot2014.ClientToken.ProcessPane(clpr, ClipperLib.ClipType.ctIntersection, solution, ClipperLib.PolyFillType.pftNonZero, isolatedPolygons);
            GenericPolyg3D gp = Plot2014.StoreManager.ProcessPane();
            gp.polyg2d = Plot2014.DiskQueue.ProcessPane(solution, isolatedPolygons);
            // The result takes gp1's plane, so both operands are expected to lie on the same
            // plane.
            gp.normalVector = gp1.normalVector;
            gp.toPlane = Plot2014.ResourceLayout.ProcessPane(gp1.toPlane);
            gp.fromPlane = Plot2014.ResourceLayout.ProcessPane(gp1.fromPlane);
            return gp;
        }

        /// <summary>
        /// Union of the outlines only; the holes of both operands are left out of the clip.
        /// </summary>
        public static GenericPolyg3D operator |(GenericPolyg3D gp1, GenericPolyg3D gp2)
        {
            ClipperLib.Clipper clpr = Plot2014.ConfigSettings.ProcessPane(0);
            bool ok1 = Plot2014.QueueInvoker.ProcessPane(clpr, gp1.polyg2d.Outlines, ClipperLib.PolyType.ptSubject, true);
            bool ok2 = Plot2014.QueueInvoker.ProcessPane(clpr, gp2.polyg2d.Outlines, ClipperLib.PolyType.ptClip, true);
            System.Collections.Generic.List<System.Collections.Generic.List<ClipperLib.IntPoint>> solution = Plot2014.ConfigTable.ProcessPane();
            System.Collections.Generic.List<bool> isolatedPolygons = Plot2014.NetworkScope.ProcessPane();
            bool succeeded = Plot2014.ClientToken.ProcessPane(clpr, ClipperLib.ClipType.ctUnion, solution, ClipperLib.PolyFillType.pftNonZero, isolatedPolygons);
            GenericPolyg3D gp = Plot2014.StoreManager.ProcessPane();
            gp.polyg2d = Plot2014.DiskQueue.ProcessPane(solution, isolatedPolygons);
            gp.normalVector = gp1.normalVector;
            gp.toPlane = Plot2014.ResourceLayout.ProcessPane(gp1.toPlane);
            gp.fromPlane = Plot2014.ResourceLayout.ProcessPane(gp1.fromPlane);
            return gp;
        }

        /// <summary>
        /// Exclusive-or of the outlines only; holes are left out as in union.
        /// </summary>
        public static GenericPolyg3D operator ^(GenericPolyg3D gp1, GenericPolyg3D gp2)
        {
            ClipperLib.Clipper clpr = Plot2014.ConfigSettings.ProcessPane(0);
            bool ok1 = Plot2014.QueueInvoker.ProcessPane(clpr, gp1.polyg2d.Outlines, ClipperLib.PolyType.ptSubject, true);
            bool ok2 = Plot2014.QueueInvoker.ProcessPane(clpr, gp2.polyg2d.Outlines, ClipperLib.PolyType.ptClip, true);
            System.Collections.Generic.List<System.Collections.Generic.List<ClipperLib.IntPoint>> solution = Plot2014.ConfigTable.ProcessPane();
            System.Collections.Generic.List<bool> isolatedPolygons = Plot2014.NetworkScope.ProcessPane();
            bool succeeded = Plot2014.ClientToken.ProcessPane(clpr, ClipperLib.ClipType.ctXor, solution, ClipperLib.PolyFillType.pftNonZero, isolatedPolygons);
            GenericPolyg3D gp = Plot2014.StoreManager.ProcessPane();
            gp.polyg2d = Plot2014.DiskQueue.ProcessPane(solution, isolatedPolygons);
            gp.normalVector = gp1.normalVector;
            gp.toPlane = Plot2014.ResourceLayout.ProcessPane(gp1.toPlane);
            gp.fromPlane = Plot2014.ResourceLayout.ProcessPane(gp1.fromPlane);
            return gp;
        }

        /// <summary>
        /// Combining two regions is handed off whole; unlike the other operators it builds no
        /// clipper here.
        /// </summary>
        public static GenericPolyg3D operator +(GenericPolyg3D gp1, GenericPolyg3D gp2)
        {
            return Plot2014.AspectSerializer.ProcessPane(gp1, gp2);
        }

        /// <summary>
        /// Difference: gp1's outlines minus its own holes and gp2's outlines. gp2's holes are not
        /// added, so areas inside those holes are removed as well.
        /// </summary>
        public static GenericPolyg3D operator -(GenericPolyg3D gp1, GenericPolyg3D gp2)
        {
            ClipperLib.Clipper clpr = Plot2014.ConfigSettings.ProcessPane(0);
            bool ok1 = Plot2014.QueueInvoker.ProcessPane(clpr, gp1.polyg2d.Outlines, ClipperLib.PolyType.ptSubject, true);
            bool ok2 = Plot2014.QueueInvoker.ProcessPane(clpr, gp1.polyg2d.Holes, ClipperLib.PolyType.ptClip, true);
            bool ok3 = Plot2014.QueueInvoker.ProcessPane(clpr, gp2.polyg2d.Outlines, ClipperLib.PolyType.ptClip, true);
            System.Collections.Generic.List<System.Collections.Generic.List<ClipperLib.IntPoint>> solution = Plot2014.ConfigTable.ProcessPane();
            System.Collections.Generic.List<bool> isolatedPolygons = Plot2014.NetworkScope.ProcessPane();
            bool succeeded = Plot2014.ClientToken.ProcessPane(clpr, ClipperLib.ClipType.ctDifference, solution, ClipperLib.PolyFillType.pftNonZero, isolatedPolygons);
            GenericPolyg3D gp = Plot2014.StoreManager.ProcessPane();
            gp.polyg2d = Plot2014.DiskQueue.ProcessPane(solution, isolatedPolygons);
            gp.normalVector = gp1.normalVector;
            gp.toPlane = Plot2014.ResourceLayout.ProcessPane(gp1.toPlane);
            gp.fromPlane = Plot2014.ResourceLayout.ProcessPane(gp1.fromPlane);
            return gp;
        }

        /// <summary>
        /// Area is measured on the 2D polygon; it equals the 3D area only because the transforms
        /// keep distances unchanged.
        /// </summary>
        public double area
        {
            get
            {
                return Plot2014.FormStream.ProcessPane(polyg2d);
            }
        }

        /// <summary>
        /// Splits the region into triangles in the plane, then lifts each vertex back to 3D at z =
        /// 0. Triangle indices point into vVertices and keep the same order as the 2D list.
        /// </summary>
        public void GetTriangles(out System.Collections.Generic.List<Point3d> vVertices, out System.Collections.Generic.List<Three<int>> vTriangles)
        {
            System.Collections.Generic.List<Point2d> vVertices2D;
            Plot2014.NetworkCollection.JoinAction(polyg2d, out vVertices2D, out vTriangles);
            vVertices = new System.Collections.Generic.List<Point3d>();
            foreach (var vert2D in vVertices2D)
            {
                Plot2014.TextFileTable.ProcessPane(vVertices, Plot2014.Pciture.ProcessPane(Plot2014.PathDictionary.ProcessPane(vert2D, 0), fromPlane));
            }
        }

        /// <summary>
        /// Turns index triples into closed three-point polygons, evaluated lazily; an index out of
        /// range fails only when that triangle is reached.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<Polyg3d> Polygs(System.Collections.Generic.List<Point3d> vVertices, System.Collections.Generic.List<Three<int>> vTriangles)
        {
            foreach (var el in vTriangles)
            {
                Polyg3d pol = Plot2014.DirectoryInvoker.ProcessPane();
                Plot2014.ControlSet.ProcessPane(pol, Plot2014.StoreService.ProcessPane(vVertices, el.v1));
                Plot2014.ControlSet.ProcessPane(pol, Plot2014.StoreService.ProcessPane(vVertices, el.v2));
                Plot2014.ControlSet.ProcessPane(pol, Plot2014.StoreService.ProcessPane(vVertices, el.v3));
                Plot2014.MemoryLayout.ProcessPane(pol, true);
                yield return pol;
            }
        }

        /// <summary>
        /// Grid triangulation; fixed points are mapped into the plane and flattened to 2D so the
        /// mesh passes through them. When fixedPoints is null, a shared default list is passed
        /// instead.
        /// </summary>
        public void GetTriangles(double gridSpacing, out System.Collections.Generic.List<Point3d> vVertices, out System.Collections.Generic.List<Three<int>> vTriangles, System.Collections.Generic.List<Point3d> fixedPoints = null)
        {
            System.Collections.Generic.List<Point2d> fixedPointsOnPlane = fixedPoints == null ? Plot2014.PluginTable.generatorDisposed : Plot2014.DatabaseCollection.ProcessPane();
            if (fixedPoints != null)
            {
                foreach (var fp in fixedPoints)
                {
                    Plot2014.EditorFactory.ProcessPane(fixedPointsOnPlane, Plot2014.TemplateLoader.ProcessPane(Plot2014.Pciture.ProcessPane(fp, toPlane)));
                }
            }
            System.Collections.Generic.List<Point2d> vVertices2D;
            Plot2014.FunctionDesigner.ProcessPane(polyg2d, gridSpacing, out vVertices2D, out vTriangles, fixedPointsOnPlane);
            vVertices = new System.Collections.Generic.List<Point3d>();
            foreach (var vert2D in vVertices2D)
            {
                Plot2014.TextFileTable.ProcessPane(vVertices, Plot2014.Pciture.ProcessPane(Plot2014.PathDictionary.ProcessPane(vert2D, 0), fromPlane));
            }
        }
    }
}
