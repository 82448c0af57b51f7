/*
 * Joins segments end to end into point chains, one segment at a time, and returns the chains that
 * close. For each segment Chain scans the open chains, records up to two end matches through
 * SetMatch, then starts a chain, extends or closes one, or joins two through ReverseChain and
 * AppendChain. Wherever a joint would leave three collinear points the middle one is dropped, so
 * straight runs keep only their end vertices. Point equality and collinearity always go through
 * PointTolerance.
 */
using System.Collections.Generic;
using System.Linq;
using PolyBoolCS;

namespace Plot2014
{
    /// <summary>
    /// Chains segments into outlines. Open chains stay in chains, and a chain is passed to regions
    /// only in the one-match branch. All working state lives in fields, so one instance runs one
    /// Chain at a time.
    /// </summary>
    internal class SegmentChainer
    {
        /// <summary>
        /// Open chains; the scan reads the first two and last two points of each, so each is
        /// expected to hold at least two points. Match.index and buildLog calls refer to positions
        /// in this list.
        /// </summary>
        private List<PointList> chains;
        /// <summary>
        /// Closed chains returned by Chain; a chain is removed from chains before it is added here.
        /// </summary>
        private List<PointList> regions;
        /// <summary>
        /// Optional trace sink; every log call is skipped when it is null.
        /// </summary>
        private BuildLog buildLog;

        /// <summary>
        /// firstMatch and secondMatch are the two match slots for the current segment; nextMatch is
        /// the slot SetMatch fills next and ends as firstMatch, secondMatch or null for zero, one
        /// or two matches.
        /// </summary>
        private Match firstMatch, secondMatch, nextMatch;

        // Chains the given segments into closed regions.
        public List<PointList> Chain(SegmentList segments, BuildLog buildLog = null)
        {
            // The parameter shadows the field, so this. is needed for ReverseChain and AppendChain
            // to see it.
            this.buildLog = buildLog;
            this.chains = NewPointLists.ProcessPane();
            this.regions = NewPointLists.ProcessPane();
            foreach (Segment segment in segments)
            {
                Point ptKeyA = segment.start;
                Point ptKeyB = segment.end;

                // Zero-length segments are skipped before they are logged or matched.
                if (PointTolerance.PointsSame(ptKeyA, ptKeyB))
                {
                    DebugWriteLine.ProcessPane(SolutionResolver.ProcessPane(4279));
                    continue;
                }

                if (buildLog != null) buildLog.ChainStart(segment);

                // Both slots are reset for each segment; ctxA and ctxB stay as local aliases so
                // the branches below can read them after nextMatch moves on.
                Match ctxA = new Match();
                ctxA.index = 0;
                ctxA.matchesHead = false;
                ctxA.matchesPt1 = false;
                firstMatch = ctxA;

                Match ctxB = new Match();
                ctxB.index = 0;
                ctxB.matchesHead = false;
                ctxB.matchesPt1 = false;
                secondMatch = ctxB;

                nextMatch = ctxA;

                // Each chain is tested in else-if order, head against start, head against end,
                // tail against start, tail against end, so one chain yields at most one match per
                // segment; the loop stops once a second chain matches.
                for (var li = 0; li < PointListsCount.ProcessPane(chains); li++)
                {
                    PointList list_i = PointListsItem.ProcessPane(chains, li);

                    // Head of this chain
                    Point hd = list_i[0];
                    Point ft = list_i[1];

                    // Last point of this chain
                    Point lastPt = list_i[list_i.Count - 1];
                    Point nxtLastPt = list_i[list_i.Count - 2];

                    if (PointTolerance.PointsSame(hd, ptKeyA))
                    {
                        if (SetMatch(li, true, true))
                        {
                            break;
                        }
                    }
                    else if (PointTolerance.PointsSame(hd, ptKeyB))
                    {
                        if (SetMatch(li, true, false))
                        {
                            break;
                        }
                    }
                    else if (PointTolerance.PointsSame(lastPt, ptKeyA))
                    {
                        if (SetMatch(li, false, true))
                        {
                            break;
                        }
                    }
                    else if (PointTolerance.PointsSame(lastPt, ptKeyB))
                    {
                        if (SetMatch(li, false, false))
                        {
                            break;
                        }
                    }
                }

                // No match: start a new chain
                if (nextMatch == ctxA)
                {
                    // The new chain keeps the segment's own direction, start point first.
                    PointList newPolygon = new PointList();
                    PointListAdd.ProcessPane(newPolygon, ptKeyA);
                    PointListAdd.ProcessPane(newPolygon, ptKeyB);
                    PointListsAdd.ProcessPane(chains, newPolygon);

                    if (buildLog != null) buildLog.ChainNew(ptKeyA, ptKeyB);
                }
                // One match: extend the chain
                else if (nextMatch == ctxB)
                {
                    if (buildLog != null) buildLog.ChainMatch(ctxA.index);

                    int indA = ctxA.index;

                    // intersect is the segment end that did not touch the chain; reverse is true
                    // for a head match, so edits happen at index 0 instead of the tail.
                    Point intersect = ctxA.matchesPt1 ? ptKeyB : ptKeyA;
                    bool reverse = ctxA.matchesHead;

                    PointList loopA = PointListsItem.ProcessPane(chains, indA);

                    // shead and sftail are the matched end and its inward neighbour; slastPt and
                    // slastftail are the far end and its neighbour. Example: chain [(0,0),(1,0)]
                    // and segment (1,0)-(2,0) match at the tail with the start, so intersect is
                    // (2,0), shead (1,0), sftail (0,0).
                    Point shead = reverse ? loopA[0] : loopA[loopA.Count - 1];
                    Point sftail = reverse ? loopA[1] : loopA[loopA.Count - 2];
                    Point slastPt = reverse ? loopA[loopA.Count - 1] : loopA[0];
                    Point slastftail = reverse ? loopA[loopA.Count - 2] : loopA[1];

                    // In that example (0,0),(1,0),(2,0) line up, so (1,0) is removed, shead
                    // becomes (0,0), and the chain ends as [(0,0),(2,0)] once (2,0) is added
                    // below.
                    if (PointTolerance.PointsCollinear(sftail, shead, intersect))
                    {
                        if (reverse)
                        {
                            if (buildLog != null) buildLog.ChainRemoveHead(ctxA.index, intersect);
                            PointListRemoveAt.ProcessPane(loopA, 0);
                        }
                        else
                        {
                            if (buildLog != null) buildLog.ChainRemoveTail(ctxA.index, intersect);
                            PointListRemoveAt.ProcessPane(loopA, loopA.Count - 1);
                        }
                        shead = sftail;
                    }

                    // A segment joining both ends of one chain gives only one match, so closing is
                    // detected here. Example: chain [(0,0),(1,0),(1,1)] with segment (1,1)-(0,0)
                    // matches the head with the end point; intersect is (1,1), which equals
                    // slastPt.
                    if (PointTolerance.PointsSame(slastPt, intersect))
                    {
                        // The closing vertex is already in the chain and is not added again, so it
                        // appears once.
                        PointListsRemoveAt.ProcessPane(chains, indA);

                        // Same as the previous - but from the other end.
                        if (PointTolerance.PointsCollinear(slastftail, slastPt, shead))
                        {
                            // With reverse the far end is the tail, so slastPt is removed from the
                            // end; otherwise it sits at index 0.
                            if (reverse)
                            {
                                if (buildLog != null) buildLog.ChainRemoveTail(ctxA.index, shead);
                                PointListRemoveAt.ProcessPane(loopA, loopA.Count - 1);
                            }
                            else
                            {
                                if (buildLog != null) buildLog.ChainRemoveHead(ctxA.index, shead);
                                PointListRemoveAt.ProcessPane(loopA, 0);
                            }
                        }

                        // Closed chain goes to the output
                        if (buildLog != null) buildLog.ChainClose(ctxA.index);
                        PointListsAdd.ProcessPane(regions, loopA);
                    }
                    else
                    {
                        // Not closed: the new point goes on the matched end, inserted at index 0
                        // for a head match or appended for a tail match.
                        if (reverse)
                        {
                            if (buildLog != null) buildLog.ChainAddHead(ctxA.index, intersect);
                            PointListInsert.ProcessPane(loopA, 0, intersect);
                        }
                        else
                        {
                            if (buildLog != null) buildLog.ChainAddTail(ctxA.index, intersect);
                            PointListAdd.ProcessPane(loopA, intersect);
                        }
                    }
                }
                // Two matches: connect both chains
                else
                {
                    // These name different chains, since one chain supplies at most one match per
                    // segment.
                    int indA = ctxA.index;
                    int indB = ctxB.index;

                    if (buildLog != null) buildLog.ChainConnect(indA, indB);

                    // ordered picks which chain is turned around. In both same-end cases, the
                    // chain with the smaller PointListCount value is reversed.
                    bool ordered = PointListCount.ProcessPane(PointListsItem.ProcessPane(chains, indA)) < PointListCount.ProcessPane(PointListsItem.ProcessPane(chains, indB));

                    // Every case arranges the first chain's tail to meet the second chain's head;
                    // the segment adds no points, it is the gap between them. Head-head and
                    // tail-tail need one chain reversed first, the mixed cases only need the right
                    // order.
                    if (ctxA.matchesHead)
                    {
                        if (ctxB.matchesHead)
                        {
                            if (ordered)
                            {
                                ReverseChain(indA);
                                AppendChain(indA, indB);
                            }
                            else
                            {
                                ReverseChain(indB);
                                AppendChain(indB, indA);
                            }
                        }
                        else
                        {
                            AppendChain(indB, indA);
                        }
                    }
                    else
                    {
                        if (ctxB.matchesHead)
                        {
                            AppendChain(indA, indB);
                        }
                        else if (ordered)
                        {
                            ReverseChain(indA);
                            AppendChain(indB, indA);
                        }
                        else
                        {
                            ReverseChain(indB);
                            AppendChain(indA, indB);
                        }
                    }
                }
            }
            return this.regions;


        }

        /// <summary>
        /// Reverses the chain at index so its former head becomes its tail before AppendChain joins
        /// it.
        /// </summary>
        private void ReverseChain(int index)
        {
            if (buildLog != null) buildLog.ChainReverse(index);

            PointListReverse.ProcessPane(PointListsItem.ProcessPane(this.chains, index));
        }

        /// <summary>
        /// Fills the slot nextMatch points at; returns false after the first match so the scan
        /// continues, and true after the second with nextMatch left null, so the caller stops
        /// scanning.
        /// </summary>
        private bool SetMatch(int index, bool matchesHead, bool matchesPt1)
        {
            this.nextMatch.index = index;
            this.nextMatch.matchesHead = matchesHead;
            this.nextMatch.matchesPt1 = matchesPt1;

            if (this.nextMatch == firstMatch)
            {
                this.nextMatch = secondMatch;
                return false;
            }
            else
            {
                this.nextMatch = null;
                return true;
            }
        }

        /// <summary>
        /// Appends chain index2 after chain index1 and removes index2 from chains; callers orient
        /// both so index1's tail and index2's head are the segment's two ends.
        /// </summary>
        private void AppendChain(int index1, int index2)
        {
            PointList aIndLoop = PointListsItem.ProcessPane(this.chains, index1);
            PointList bIndLoop = PointListsItem.ProcessPane(this.chains, index2);

            Point sfinalPt = PointListItem.ProcessPane(aIndLoop, aIndLoop.Count - 1);
            Point sftail = PointListItem.ProcessPane(aIndLoop, aIndLoop.Count - 2);

            Point bhead = PointListItem.ProcessPane(bIndLoop, 0);
            Point bfhead = PointListItem.ProcessPane(bIndLoop, 1);

            // Example: a ends (0,0),(1,0) and b starts (2,0),(3,0); (1,0) goes because
            // (0,0),(1,0),(2,0) line up, sfinalPt becomes (0,0), then (2,0) goes too, leaving
            // (0,0) next to (3,0).
            if (PointTolerance.PointsCollinear(sftail, sfinalPt, bhead))
            {
                if (buildLog != null) buildLog.ChainRemoveTail(index1, sfinalPt);
                PointListRemoveAt.ProcessPane(aIndLoop, aIndLoop.Count - 1);

                sfinalPt = sftail;
            }
            if (PointTolerance.PointsCollinear(sfinalPt, bhead, bfhead))
            {
                if (buildLog != null) buildLog.ChainRemoveHead(index2, bhead);
                PointListRemoveAt.ProcessPane(bIndLoop, 0);
            }
            // Logged before PointListAddRange joins the chains and before index2 is handed to
            // PointListsRemoveAt.
            if (buildLog != null) buildLog.ChainJoin(index1, index2);
            PointListAddRange.ProcessPane(aIndLoop, bIndLoop);
            // aIndLoop is already held, so removing index2 afterwards cannot move the target list.
            PointListsRemoveAt.ProcessPane(this.chains, index2);
        }

        /// <summary>
        /// One match of a segment end with a chain end: index is the chain position, matchesHead
        /// picks the chain's head over its tail, matchesPt1 picks the segment's start over its end.
        /// </summary>
        private class Match
        {
            public int index;
            public bool matchesHead;
            public bool matchesPt1;
        }
    }
}
