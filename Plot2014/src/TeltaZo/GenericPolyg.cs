using TeltaZo.ClipperLib;
using System.Collections.Generic;
using System;
using System.Linq;

namespace TeltaZo {

	/// <summary>
	/// Generic polygon made of outlines and holes
	/// </summary>
	public partial class GenericPolyg {

    #region Fields

    internal const double Scale = 1e6;

    internal List<List<IntPoint>> outlines = new List<List<IntPoint>>();
    internal List<List<IntPoint>> holes = new List<List<IntPoint>>();

    private struct FixedPointsData {
      public List<Point2d> points;
    }

    private struct SubdivisionData {
      public List<Point2d> vertices;
      public List<Three<int>> triangles;
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Construct an empty generic polygon
    /// </summary>
    public GenericPolyg() {}

    /// <summary>
    /// Construct a generic polygon by converting a classic one
    /// </summary>
    /// <param name="polyg"></param>
    public GenericPolyg( Polyg2d polyg ) {
      outlines.Add( ToClipperPath( polyg ) );
    }

    /// <summary>
    /// Construct a generic polyg given directly
    /// the Clipper structures
    /// </summary>
    /// <param name="paths"></param>
    /// <param name="isHole"></param>
    internal GenericPolyg( List<List<IntPoint>> paths, List<bool> isHole ) {
      // isHole must have at least as many entries as paths; each path is taken by reference, not
      // copied.
      for( int a = 0; a < paths.Count; ++a ) {
        List<IntPoint> b = paths[a];
        if( !isHole[a] )
          outlines.Add( b );
        else
          holes.Add( b );
      }
    }
    #endregion

    #region Deep copy
    /// <summary>
    /// Copies every point so that later changes to this instance's paths leave gp untouched; the +
    /// and - operators rely on this to return a new value.
    /// </summary>
    public GenericPolyg( GenericPolyg gp ) {
      foreach( List<IntPoint> o in gp.outlines ) {
        List<IntPoint> polyg = new List<IntPoint>();
        foreach( IntPoint point in o)
          polyg.Add( new IntPoint(point) );
        outlines.Add( polyg );
      }

      foreach( List<IntPoint> w in gp.holes ) {
        List<IntPoint> hole = new List<IntPoint>();
        foreach( IntPoint point in w)
          hole.Add( new IntPoint(point) );        
        holes.Add( hole );
      }
    }
    #endregion

    #region Add methods

    /// <summary>
    /// Add a polygon or a hole to the generic polyg
    /// </summary>
    /// <param name="polyg"></param>
    /// <param name="isHole"></param>
    public void Add( Polyg2d polyg, bool isHole = false ) {
      List<IntPoint> p = ToClipperPath( polyg );
      if( !isHole )
        outlines.Add( p );
      else
        holes.Add( p );
    }

    /// <summary>
    /// Add a polygon took from the given polyg2d
    /// </summary>
    /// <param name="polyg"></param>
    public void AddPolyg( Polyg2d polyg ) {
      Add( polyg,
      false );
    }

    /// <summary>
    /// Add a hole
    /// </summary>
    /// <param name="polyg"></param>
    public void AddHole( Polyg2d polyg ) {
      Add( polyg,
      true );
    }
    #endregion

    #region Operators
    /// <summary>
    /// Adds pol as another outline on a copy; no Clipper union is run, so overlaps with existing
    /// outlines are kept as separate paths.
    /// </summary>
    public static GenericPolyg operator +(GenericPolyg p, Polyg2d pol) {
      GenericPolyg a = new GenericPolyg( p );
      a.AddPolyg( pol );
      return a;
    }

    public static GenericPolyg operator -( GenericPolyg p, Polyg2d pol ) {
      GenericPolyg a = new GenericPolyg( p );
      a.AddHole( pol );
      return a;
    }

    /// <summary>
    /// Intersection keeps the region covered by gp1 outlines and gp2 outlines; each operand's
    /// holes go in on the same side as its outlines, under the non-zero fill rule.
    /// </summary>
    public static GenericPolyg operator &( GenericPolyg gp1, GenericPolyg gp2 ) {
      Clipper c = new Clipper( 0 );
      c.AddPaths( gp1.outlines, PolyType.ptSubject, true );
      c.AddPaths( gp1.holes, PolyType.ptSubject, true );
      c.AddPaths( gp2.outlines, PolyType.ptClip, true );
      c.AddPaths( gp2.holes, PolyType.ptClip, true );
      List<List<IntPoint>> paths = new List<List<IntPoint>>();
      List<bool> isHole = new List<bool>();
      c.Execute( ClipType.ctIntersection,
      paths, PolyFillType.pftNonZero, isHole );
      return new GenericPolyg( paths, isHole );
    }

    /// <summary>
    /// Union and xor use outlines only; holes of either operand are ignored in the result.
    /// </summary>
    public static GenericPolyg operator |( GenericPolyg gp1, GenericPolyg gp2 ) {
      Clipper c = new Clipper( 0 );
      c.AddPaths( gp1.outlines, PolyType.ptSubject, true );
      c.AddPaths( gp2.outlines, PolyType.ptClip, true );
      List<List<IntPoint>> paths = new List<List<IntPoint>>();
      List<bool> isHole = new List<bool>();
      c.Execute( ClipType.ctUnion,
      paths, PolyFillType.pftNonZero, isHole );
      return new GenericPolyg( paths, isHole );
    }

    public static GenericPolyg operator ^( GenericPolyg gp1, GenericPolyg gp2 ) {
      Clipper c = new Clipper( 0 );
      c.AddPaths( gp1.outlines, PolyType.ptSubject, true );
      c.AddPaths( gp2.outlines, PolyType.ptClip, true );
      List<List<IntPoint>> paths = new List<List<IntPoint>>();
      List<bool> isHole = new List<bool>();
      c.Execute( ClipType.ctXor,
      paths, PolyFillType.pftNonZero, isHole );
      return new GenericPolyg( paths, isHole );
    }

    public static GenericPolyg operator +(GenericPolyg gp1, GenericPolyg gp2) {
      return gp1 | gp2;
    }

    /// <summary>
    /// gp1 holes are added as clip paths so they are subtracted together with gp2 outlines; gp2
    /// holes are ignored.
    /// </summary>
    public static GenericPolyg operator -( GenericPolyg gp1, GenericPolyg gp2 ) {
      Clipper c = new Clipper( 0 );
      c.AddPaths( gp1.outlines, PolyType.ptSubject, true );
      c.AddPaths( gp1.holes, PolyType.ptClip, true );
      c.AddPaths( gp2.outlines, PolyType.ptClip, true );
      List<List<IntPoint>> paths = new List<List<IntPoint>>();
      List<bool> isHole = new List<bool>();
      c.Execute( ClipType.ctDifference,
      paths, PolyFillType.pftNonZero, isHole );
      return new GenericPolyg( paths, isHole );
    }
    #endregion

    #region Conversions
    private static List<IntPoint> ToClipperPath( Polyg2d polyg ) {
      return polyg.ToInt();
    }

    private static Polyg2d ToPolyg2d( List<IntPoint> path ) {
      Polyg2d polyg = new Polyg2d();
      foreach( IntPoint p in path )
        polyg = polyg.Add( p.ToPoint2d() );
        return polyg;
    }
    #endregion

    #region Area
    /// <summary>
    /// Sums outline areas only; holes are not subtracted, and overlapping outlines are counted
    /// twice.
    /// </summary>
    public double area {
      get {
        double a = 0;
        foreach( List<IntPoint> o in outlines )
          a += ToPolyg2d( o ).area;
        return a;
      }
    }
    #endregion

    #region Triangulation-related methods

    /// <summary>
    /// Triangulate the current generic polyg passing through the triangle library.
    /// </summary>
    /// <param name="vVertices"></param>
    /// <param name="vTriangles"></param>
    public void GetTriangles( out List<Point2d> vVertices,
    out List<Three<int>> vTriangles ) {

      // Check if pane is empty
      if( outlines.Count == 0 ) {
        vVertices = new List<Point2d>();
        vTriangles = new List<Three<int>>();
        return;
      }

      // Creates all the needed geometry structures by the library
      TriangleNet.Mesh mesh = new TriangleNet.Mesh();
      TriangleNet.Geometry.InputGeometry geom = new TriangleNet.Geometry.InputGeometry();

      // Keep track of the holes
      List<Polyg2d> holePolygs = new List<Polyg2d>();

      // First, polygon vertices
      int vc = 0;
      foreach( List<IntPoint> o in outlines )
        foreach( IntPoint ip in o ) {
          Point2d pol = ip.ToPoint2d();
          geom.AddPoint( pol.x,
          pol.y );
          ++vc;
        }

      // Then, holes
      foreach( List<IntPoint> w in holes ) {
        Polyg2d polyg = new Polyg2d();
        foreach( IntPoint ip in w ) {
          Point2d pol = ip.ToPoint2d();
          geom.AddPoint( pol.x,
          pol.y );
          ++vc;
          polyg.Add(
          pol.x, pol.y );
        }
        holePolygs.Add( polyg );
      }

      // Outline segments
      int svc = 0;
      // Segment indices assume outline points were added first and in the same order as the loop
      // above, so svc is each outline's starting offset; holes get no segments.
      foreach( List<IntPoint> o in outlines ) {
        for( int i = 0; i < o.Count; ++i )
          geom.AddSegment( svc + i, svc + (i + 1) % o.Count );
        svc += o.Count;
      }

      // Run triangle and obtain the set of vertices
      mesh.Triangulate( geom );

      // ----- Convert the result nodeset into a list of facets -------
      // Prepare triangles output
      vVertices = new List<Point2d>();
      vTriangles = new List<Three<int>>();

      // Iterate through every triangle and take the three vertices
      foreach( TriangleNet.Data.Vertex node in mesh.Vertices ) {

        Point2d vert = new Point2d( node.X, node.Y );

        // Add vertex
        vVertices.Add( vert );
      }

      // tri.P0..P2 index vVertices directly, which relies on mesh.Vertices having been enumerated
      // in the same order as the mesh numbers its vertices.
      foreach( TriangleNet.Data.Triangle tri in mesh.Triangles ) {

        // Check if it is an external one (not belonging to this)
        Triangle2d justCreated = new Triangle2d( vVertices[tri.P0],
        vVertices[tri.P1], vVertices[tri.P2] );
        bool contained = false;
        // A triangle is dropped when its barycentre lies inside any hole; holes were added only as
        // points, not segments, so this test is what removes the triangles covering them.
        foreach( Polyg2d w in holePolygs )
          if( justCreated.barycenter.IsInside( w ) ) {
            contained = true;
            break;
          }

        if( !contained ) {
          Three<int> f = new Three<int>();
          f.v1 = tri.P0;
          f.v2 = tri.P1;
          f.v3 = tri.P2;
          vTriangles.Add( f );
        }
      }
    }

    /// <summary>
    /// Triangulate the current generic polyg passing through the Triangle library,
    /// forcing quadrilateral elements.
    /// </summary>
    /// <param name="vVertices"></param>
    /// <param name="vQuads"></param>
    public void GetQuads( out List<Point2d> vVertices, out List<Quad<int>> vQuads, bool forceQuad ) {

      // Get triangulation and convert it into a Polyg2d list
      List<Point2d> tvVertices;
      List<Three<int>> tvTriangles;
      // An empty shape yields empty lists here, so the quad conversion receives no triangles.
      GetTriangles(out tvVertices, out tvTriangles);
      List<Polyg2d.Triangle> ptris = new List<Polyg2d.Triangle>();
      foreach( Three<int> tvt in tvTriangles )
        ptris.Add( new Polyg2d.Triangle(){i1 =
        tvt.v1, i2 = tvt.v2, i3 = tvt.v3 } );

      // Convert triangles to quads and return the new result
      QuadConverter converter = new QuadConverter(tvVertices, ptris, forceQuad);
      vVertices = converter.vertices.ToList();
      vQuads = new List<Quad<int>>();
      foreach( var quad in converter.quads ) {
        vQuads.Add( new Quad<int>() { v1 = quad.i1,
        v2 = quad.i2, v3 = quad.i3, v4 = quad.i4 } );
      }
    }
    #endregion

    #region Polygon iterator

    /// <summary>
    /// Getter for the Polyg2d list
    /// </summary>
    public IEnumerable<Polyg2d> polygs {
      // Runs a full triangulation on every access, so callers should cache the result.
      get {
        List<Point2d> vVertices;
        List<Three<int>> vTriangles;
        GetTriangles(out vVertices, out vTriangles);
        return Polygs(vVertices, vTriangles);
      }
    }

    /// <summary>
    /// Getter for the current Polyg2d list
    /// </summary>
    /// <param name="vVertices"></param>
    /// <param name="vTriangles"></param>
    public static IEnumerable<Polyg2d> Polygs( List<Point2d> vVertices,
    List<Three<int>> vTriangles ) {
      // Lazily yields one closed three-point polygon per triangle; indices out of range throw only
      // when enumeration reaches them.
      foreach( Three<int> f in vTriangles ) {
        Polyg2d polyg = new Polyg2d();
        polyg.Add(
        vVertices[f.v1] );
        polyg.Add(
        vVertices[f.v2] );
        polyg.Add(
        vVertices[f.v3] );
        polyg.closed = true;
        yield return polyg;
      }
    }
    #endregion

    #region Misc utils
    /// <summary>
    /// Returns the index of an existing vertex within 1e-8 of point, or appends it; the first match
    /// in list order wins.
    /// </summary>
    private static int AddUniqueVertex(Point2d point, List<Point2d> vertices) {
      int i = 0;
      foreach( Point2d el in vertices ) {
        if( el.Distance( point ) < 1e-8 ) {
          return i;
        }
        ++i;
      }

      vertices.Add(point);
      return vertices.Count - 1;
    }

    /// <summary>
    /// Gets the bounding box
    /// </summary>
    public DRect bounds {
      get {
        // Starts from a null rectangle so the first union takes the first outline's bounds; with
        // no outlines the null rectangle is returned.
        DRect r = new DRect(Defs.Null);
        foreach( List<IntPoint> o in outlines ) {
          r = r.Union(
          o.GetBounds().ToDRect() );
        }
        return r;
      }
    }
    #endregion

    #region Homogeneous triangles
    /// <summary>
    /// Gets homogeneous triangle set
    /// </summary>
    /// <param name="gridSpacing"></param>
    /// <param name="vVertices"></param>
    /// <param name="vTriangles"></param>
    public void GetTriangles( double gridSpacing,
    out List<Point2d> vVertices,
    out List<Three<int>> vTriangles, List<Point2d> fixedPoints = null ) {

      // Wrapping the list in a struct lets the recursive Subdivide take it by ref without copying
      // it per call.
      var fixedPointsData = new FixedPointsData() { points = fixedPoints };

      // Get the bounding rectangle
      DRect bb = bounds;

      // Analyze the number of cells to get in each direction
      double xs = Math.Max( 2, ( int ) ( bb.width / gridSpacing ) );
      double ys = Math.Max( 2, ( int ) ( bb.height / gridSpacing ) );

      // These values MUST BE even. If they are not,
      // then increment them to the next one.
      if( xs % 2 > 0 ) ++xs;
      if( ys % 2 > 0 ) ++ys;

      // Update grid spacing
      double xdim = bb.width / xs;
      double ydim = bb.height / ys;

      // Bounding rect data
      double cx0 = bb.pMin.x;
      double cy0 = bb.pMin.y;
      double cx1 = bb.pMax.x;
      double cy1 = bb.pMax.y;

      vVertices = new List<Point2d>();
      vTriangles = new List<Three<int>>();

      // Loop on grid cells
      for( double cx = cx0; cx < cx1 + 1e-8; cx += xdim ) {
        for( double cy = cy0; cy < cy1 + 1e-8; cy += ydim ) {
          // Create grid cell as an external polyg
          List<IntPoint> p = new List<IntPoint>();
          p.Add( new Point2d( cx, cy ).ToInt() );
          p.Add( new Point2d( cx + xdim, cy ).ToInt() );
          p.Add( new Point2d( cx + xdim, cy + ydim ).ToInt() );
          p.Add( new Point2d( cx, cy + ydim).ToInt() );

          // Clip polyg
          Clipper c = new Clipper( 0 );
          List<List<IntPoint>> paths = new List<List<IntPoint>>();
          List<bool> isHole = new List<bool>();
          // Only outlines are clipped against the cell, so holes are not subtracted from this grid
          // triangulation.
          c.AddPaths( outlines, PolyType.ptSubject, true );
          c.AddPath( p, PolyType.ptClip, true );
          c.Execute( ClipType.ctIntersection,
          paths, PolyFillType.pftNonZero, isHole );

          // New polyg is inside the clipping polyg
          if( paths.Count != 0 ) {
            // Get triangulation
            TriangleNet.Mesh mesh = new TriangleNet.Mesh();
            TriangleNet.Geometry.InputGeometry geom = new TriangleNet.Geometry.InputGeometry();

            // Get this clipped polyg, and add its vertices and outlines
            int vc = 0;
            foreach( List<IntPoint> o in paths ) {
              foreach( IntPoint ip in o ) {
                Point2d pol = ip.ToPoint2d();
                geom.AddPoint( pol.x,
                pol.y );
                ++vc;
              }
            }

            // Add outer segments
            int svc = 0;
            foreach( List<IntPoint> o in paths ) {
              for( int i = 0; i < o.Count; ++i )
                geom.AddSegment( svc + i, svc + (i + 1) % o.Count );
              svc += o.Count;
            }

            // Run triangle
            mesh.Triangulate( geom );

            // Maps each local mesh vertex index, in mesh.Vertices order, to its index in the
            // shared vVertices list; triangles are assumed to use those same ordinal indices.
            Dictionary<int, int> renumber = new Dictionary<int, int>();
            int vn = 0;
            // Grab all vertices not already created, and add it into the vertices list

            foreach( TriangleNet.Data.Vertex node in mesh.Vertices ) {
              // Vertices shared by adjacent cells are merged by a 1e-8 distance test; this linear
              // search makes the whole grid build quadratic in vertex count.
              int id = AddUniqueVertex(
                new Point2d( node.X,
                node.Y ), vVertices );
              // Update renumbering
              renumber.Add( vn++, id );
            }

            // Grab all inner triangles, update its references using renumbering
            // and add them
            foreach( TriangleNet.Data.Triangle tri in mesh.Triangles ) {
              Three<int> toAdd = new Three<int>();
              toAdd.v1 = renumber[tri.P0];
              toAdd.v2 = renumber[tri.P1];
              toAdd.v3 = renumber[tri.P2];
              vTriangles.Add( toAdd );
            }
          }
        }  // y loop
      }  // x loop

      SubdivisionData subdivisionData = new SubdivisionData();
      // Subdivision runs only for a non-empty fixed-point list; otherwise the plain grid
      // triangulation is returned.
      if( fixedPointsData.points != null ) {
        if( fixedPointsData.points.Count > 0 ) {
          // The vertex list is shared, not copied, so fixed points appended during subdivision
          // land in vVertices too.
          subdivisionData.vertices = vVertices;
          subdivisionData.triangles = new List<Three<int>>();

          // Consider the set of fixed points, being careful about repetitions
          foreach( Three<int> tri in vTriangles ) {
            // Add new triangulation
            Subdivide( tri.v1, tri.v2, tri.v3, ref fixedPointsData, ref subdivisionData );
          }

          // New vertex and triangle lists
          vVertices = subdivisionData.vertices;
          vTriangles = subdivisionData.triangles;
        }
      }  // Check valid fixed points set
    }

    // Perform homogeneous subdivision over a given triangle
    private static void Subdivide( int i1,
    int i2, int i3, ref FixedPointsData fixedPointsData,
    ref SubdivisionData subdivisionData ) {

      // Check if triangles are degenerated
      Point2d p1 = new Point2d( subdivisionData.vertices[i1] );
      Point2d p2 = new Point2d( subdivisionData.vertices[i2] );
      Point2d p3 = new Point2d( subdivisionData.vertices[i3] );

      // Twice the signed area of p1, p2, p3 (shoelace form); its sign depends on winding, hence
      // the absolute value below. Example: (0,0), (1,0), (0,1) gives 1.
      double actA = -p2.y * p3.x +
      p1.y * ( p3.x - p2.x ) +
      p1.x * ( p2.y - p3.y ) +
      p2.x * p3.y;

      // A signed area below 1e-8 marks a degenerate triangle; it is dropped, not emitted, so
      // splitting at a fixed point that lies on an edge yields two real triangles and one
      // discarded sliver.
      if( Math.Abs( actA ) < 1e-8 )
        return;

      // Check if there is an external fixed point in the triangle
      foreach( Point2d p in fixedPointsData.points ) {

        // If a point is equal to one of the vertices of the triangle
        // (or both) dont do anything
        if( p.IsInsideTriangle( p1, p2, p3, true ) )
          if( p.Distance( p1 ) > 1e-8 )
            if( p.Distance( p2 ) > 1e-8 )
              if( p.Distance( p3 ) > 1e-8 ) {
                // The split point is added to the shared vertex list through AddUniqueVertex, so a
                // fixed point already present (or shared by neighbouring triangles) keeps one
                // index; each of the three children is then re-checked against all fixed points,
                // so a triangle holding several fixed points is split recursively until none lies
                // strictly away from its corners.
                int pind = AddUniqueVertex(p,
                subdivisionData.vertices );
                Subdivide( pind, i1, i2,
                ref fixedPointsData, ref subdivisionData );
                Subdivide( pind, i1, i3,
                ref fixedPointsData, ref subdivisionData );
                Subdivide( pind, i2, i3, ref fixedPointsData,
                ref subdivisionData );
                return;
              }
      }

      // If there is no external fixed point, then finish
      Three<int> toAdd = new Three<int>();
      toAdd.v1 = i1;
      toAdd.v2 = i2;
      toAdd.v3 = i3;
      subdivisionData.triangles.Add( toAdd );
    }

    #endregion
	}
}
