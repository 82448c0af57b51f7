/*
 * Describes boolean combinations of polygon regions as a tree of Operator nodes. OperandOperator
 * and ComplementOperator are leaves that wrap one Operand, and IntersectionOperator and
 * UnionOperator join two subtrees. A query walks the tree with IsPointInside, applying && or || at
 * inner nodes and testing polygons at the leaves. Negation adds no node above the tree: Inverse
 * rebuilds the tree by De Morgan's laws and pushes the complement down to the leaves. Each node
 * caches the rectangle from GetBounds the first time it is read.
 */
using System.Collections.Generic;
using System.Linq;

namespace TeltaZo.PolygBoolean
{
  public abstract class Operator
  {
    #region Fields and properties
    /// <summary>
    /// Set once by DRect from GetBounds and never reset; children are readonly, so the value stays
    /// valid.
    /// </summary>
    private DRect _DRect;

    protected abstract DRect GetBounds();

    internal DRect DRect
    {
      get
      {
        if (_DRect == null)
        {
          _DRect = this.GetBounds();
        }
        return _DRect;
      }
    }

    internal abstract bool IsPointInside(Point2d point);

    internal abstract Operator Inverse { get; }

    /// <summary>
    /// Leaf operands in order, first child before second; an operand used twice in the tree is
    /// yielded twice.
    /// </summary>
    internal abstract IEnumerable<Operand> Operands { get; }
    #endregion

    #region Implicit operator
    public static implicit operator Operator(Operand operand) => new OperandOperator(operand);

    public static Operator operator &(Operator left, Operator right) => new IntersectionOperator(left, right);

    public static Operator operator |(Operator left, Operator right) => new UnionOperator(left, right);

    /// <summary>
    /// Example: !(a &amp; b) becomes Union(Complement(a), Complement(b)), and !!a gives back an
    /// OperandOperator on a.
    /// </summary>
    public static Operator operator !(Operator op) => op.Inverse;

    public static Operator operator +(Operator left, Operator right) => new UnionOperator(left, right);

    /// <summary>
    /// Difference is built as left AND the inverse of right, with no separate difference node.
    /// </summary>
    public static Operator operator -(Operator left, Operator right) => new IntersectionOperator(left, !right);
    #endregion
  }

  internal class IntersectionOperator : Operator
  {
    private readonly Operator op1;
    private readonly Operator op2;

    public IntersectionOperator(Operator op1, Operator op2)
    {
      this.op1 = op1;
      this.op2 = op2;
    }

    /// <summary>
    /// Combines both children's rectangles with Concat, the same way UnionOperator does.
    /// </summary>
    protected override DRect GetBounds() => this.op1.DRect.Concat(this.op2.DRect);

    internal override Operator Inverse => new UnionOperator(this.op1.Inverse, this.op2.Inverse);

    internal override IEnumerable<Operand> Operands
    {
      get
      {
        foreach (Operand operand in this.op1.Operands)
        {
          yield return operand;
        }
        foreach (Operand operand in this.op2.Operands)
        {
          yield return operand;
        }
      }
    }

    internal override bool IsPointInside(Point2d point) => this.op1.IsPointInside(point) &&
this.op2.IsPointInside(point);
  }

  internal class ComplementOperator : Operator
  {
    private readonly Operand operand;

    public ComplementOperator(Operand operand)
    {
      this.operand = operand;
    }

    /// <summary>
    /// Uses the operand's own rectangle; IsPointInside below counts any point outside that
    /// rectangle as inside the complement.
    /// </summary>
    protected override DRect GetBounds() => this.operand.DRect;

    internal override Operator Inverse => new OperandOperator(this.operand);

    internal override IEnumerable<Operand> Operands
    {
      get
      {
        yield return this.operand;
      }
    }

    internal override bool IsPointInside(Point2d point)
    {
      // A point outside the bounding rectangle cannot lie in any of the operand's polygons, so it
      // belongs to the complement without testing them.
      if (!this.DRect.IsPointInside(point))
      {
        return true;
      }
      // Inside the rectangle, the point is in the complement only when no polygon contains it; if
      // the loop finds none, the result is true.
      foreach (Polyg2d polyg in this.operand._polygons)
      {
        if (polyg.IsPointInside(point))
        {
          return false;
        }
      }
      return true;
    }
  }

  internal class UnionOperator : Operator
  {
    internal readonly Operator op1;
    internal readonly Operator op2;

    internal UnionOperator(Operator op1, Operator op2)
    {
      this.op1 = op1;
      this.op2 = op2;
    }

    protected override DRect GetBounds() => this.op1.DRect.Concat(this.op2.DRect);

    internal override Operator Inverse => new IntersectionOperator(this.op1.Inverse, this.op2.Inverse);

    internal override IEnumerable<Operand> Operands
    {
      get
      {
        foreach (Operand operand in this.op1.Operands)
        {
          yield return operand;
        }
        foreach (Operand operand in this.op2.Operands)
        {
          yield return operand;
        }
      }
    }

    internal override bool IsPointInside(Point2d point) => this.op1.IsPointInside(point) ||
this.op2.IsPointInside(point);
  }

  internal class OperandOperator : Operator
  {
    private readonly Operand operand;

    public OperandOperator(Operand operand)
    {
      this.operand = operand;
    }

    protected override DRect GetBounds() => this.operand.DRect;

    /// <summary>
    /// The inverse of a plain operand is its complement, so ! on a leaf creates a single node.
    /// </summary>
    internal override Operator Inverse => new ComplementOperator(this.operand);

    internal override IEnumerable<Operand> Operands
    {
      get
      {
        yield return this.operand;
      }
    }

    internal override bool IsPointInside(Point2d point)
    {
      // A cheap rectangle test rejects the point before any polygon is tested.
      if (!this.DRect.IsPointInside(point))
      {
        return false;
      }
      // Overlapping polygons need no special handling: the loop stops at the first polygon that
      // contains the point.
      foreach (Polyg2d polyg in this.operand._polygons)
      {
        if (polyg.IsPointInside(point))
        {
          return true;
        }
      }
      return false;
    }
  }
}
