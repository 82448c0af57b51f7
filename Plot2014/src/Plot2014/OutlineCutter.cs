/*
 * Cuts a polygon outline along the line dir into separate pieces. Intersect first inserts every
 * point where dir crosses a side strictly between its ends. It inserts them into the stored
 * outline itself, so the caller's polygon gains those vertexes. It then walks the vertexes and
 * starts a new piece at each one lying on dir. As an iterator, it does none of this until
 * enumeration begins.
 */
using System.Collections.Generic;
using TeltaZo;

namespace Plot2014
{
    class OutlineCutter
    {
        Polyg2d outline;
        Line2d dir;

        internal OutlineCutter(Polyg2d outline, Line2d dir)
        {
            this.outline = outline;
            this.dir = dir;
        }

        internal IEnumerable<Polyg2d> Intersect()
        {
            bool split = false;
            for (int i = 0; i < outline.Count; i++)
            {
                Point2d a = outline[i];
                Point2d b = outline[(i + 1) % outline.Count];
                Line2d side = new Line2d(a, b);
                Point2d I = dir.IntersectWithLine(side);
                if (!I.IsNull())
                {
                    if (I.IsOnLine(side, false))
                    {
                        if (!Math2d.IsZero(I.DistanceTo(side.Start)))
                        {
                            if (!Math2d.IsZero(I.DistanceTo(side.End)))
                            {
                                outline.Insert((i + 1) % outline.Count, I);
                                i = i - 1;
                                split = true;
                            }
                        }
                    }
                }
            }
            if (!split)
            {
                yield return outline;
                yield break;
            }
            // Example: for a square A,B,C,D cut through sides AB at P and CD at Q, the outline is
            // now A,P,B,C,Q,D. first becomes A,P, piece P,B,C,Q is yielded, and the tail Q,D is
            // joined with first into Q,D,A,P.
            Polyg2d first = null;
            bool started = false;
            Polyg2d part = NewPart();
            foreach (Point2d p in outline)
            {
                part.Add(p);
                if (p.IsOnLine(dir, true) && part.Count > 0)
                {
                    if (started)
                    {
                        yield return part;
                    }
                    else
                    {
                        first = part;
                    }
                    part = NewPart();
                    part.Add(p);
                    started = true;
                }
            }
            if (part.Count > 0)
            {
                if (first != null)
                {
                    // Joining the held-back first run closes the piece that wraps around vertex 0.
                    part.AddRange(first);
                }
                else
                {
                    part.Add(outline[0]);
                }
            }
            yield return part;
        }

        private Polyg2d NewPart()
        {
            Polyg2d part = new Polyg2d();
            part.SnapAndCorrect(true);
            part.Plane = outline.Plane;
            return part;
        }
    }
}
