/*
 * Holds a list of polygons that together make one region, and lets regions be combined with &, |,
 * +, - and ! into Operator trees from PolyBool. Each Operand joins a tree through the implicit
 * conversion to OperandOperator. Its bounding rectangle is built lazily from the polygons'
 * rectangles.
 */
using System.Collections.Generic;

using Plot2014;

namespace TeltaZo.PolygBoolean
{
  /// <summary>
  /// Wrapper che rappresenta un insieme di zero o più poligoni potenzialmente intersecantesi e sovrapponentesi.
  /// </summary>
  public class Operand
  {
    /// <summary>
    /// Cached bounds; it is null until DRect is first read.
    /// </summary>
    private DRect _DRect;
    internal readonly List<Polyg2d> _polygons = new List<Polyg2d>();

    public static Operator operator &(Operand left, Operand right)
    => new IntersectionOperator(left, right);

    public static Operator operator |(Operand left, Operand right)
    => new UnionOperator(left, right);

    public static Operator operator !(Operand operand)
    => new ComplementOperator(operand);

    public static Operator operator +(Operand left, Operand right)
    => new UnionOperator(left, right);

    /// <summary>
    /// Difference: a point is in left - right when it is in left and also in the complement of
    /// right.
    /// </summary>
    public static Operator operator -(Operand left, Operand right)
    => new IntersectionOperator(left, new ComplementOperator(right));

    internal DRect DRect
    {
      get
      {
        // The rectangle is computed once, so polygons added to _polygons after the first read do
        // not change it.
        if (_DRect == null)
        {
          _DRect = new DRect(Defs.Null);
          foreach (Polyg2d polyg in _polygons)
          {
            _DRect = _DRect.Concat(polyg.DRect);
          }
        }
        return _DRect;
      }
    }
  }
}
