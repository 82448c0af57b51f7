using System.Collections.Generic;
using System.Linq;
using PolyBoolCS;

namespace Plot2014
{
    /// <summary>
    /// Chains segments into outlines. Open chains stay in chains, and a chain is passed to regions
    /// only in the one-match branch. All working state lives in fields, so one instance runs one
    /// ProcessPane at a time.
    /// </summary>
    internal class MemoryContext
    {
        private List<OutlineResolver> chains;
        private List<OutlineResolver> regions;
        private ResourceType buildLog;

        /// <summary>
        /// SetMatch fills whichever slot nextMatch names. After the scan, nextMatch equal to
        /// firstMatch means no chain matched, secondMatch means one matched, and null means two
        /// matched.
        /// </summary>
        private Match firstMatch, secondMatch, nextMatch;

        // Chains the given segments into closed regions.
        public List<OutlineResolver> ProcessPane(CommandScope segments, ResourceType buildLog = null)
        {
            this.buildLog = buildLog;
            this.chains = ToolbarManager.ProcessPane();
            this.regions = ToolbarManager.ProcessPane();
            // Segments are handled in input order. Each one starts a chain, extends or closes one,
            // or joins two.
            foreach (ActivatorType segment in segments)
            {
                Point ptKeyA = segment.gz;
                Point ptKeyB = segment.childId;

                // A segment whose two ends pass this test is skipped, and it never reaches chains
                // or the step log.
                if (MenuItem.DisableRegistry(ptKeyA, ptKeyB))
                {
                    IconList.ProcessPane(SolutionResolver.ProcessPane(4279));
                    continue;
                }

                if (buildLog != null) buildLog.SearchToolbar(segment);

                // Both slots are rebuilt for every segment, so a match from an earlier segment
                // cannot carry over.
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

                // The else-if ladder lets a chain match at most once per segment, even if both of
                // its ends qualify. The scan stops at the second match.
                for (var li = 0; li < PluginManager.ProcessPane(chains); li++)
                {
                    OutlineResolver list_i = PackageSite.ProcessPane(chains, li);

                    // Head of this chain
                    Point hd = list_i[0];
                    // This reads index 1 here and Count - 2 below, so every chain must hold at
                    // least two points.
                    Point ft = list_i[1];

                    // Last point of this chain
                    Point lastPt = list_i[list_i.Count - 1];
                    Point nxtLastPt = list_i[list_i.Count - 2];

                    if (MenuItem.DisableRegistry(hd, ptKeyA))
                    {
                        if (SetMatch(li, true, true))
                        {
                            break;
                        }
                    }
                    else if (MenuItem.DisableRegistry(hd, ptKeyB))
                    {
                        if (SetMatch(li, true, false))
                        {
                            break;
                        }
                    }
                    else if (MenuItem.DisableRegistry(lastPt, ptKeyA))
                    {
                        if (SetMatch(li, false, true))
                        {
                            break;
                        }
                    }
                    else if (MenuItem.DisableRegistry(lastPt, ptKeyB))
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
                    List<OutlineResolver> left = chains;
                    OutlineResolver newPolygon = new OutlineResolver();
                    ResourceEventArgs.ProcessPane(newPolygon, ptKeyA);
                    ResourceEventArgs.ProcessPane(newPolygon, ptKeyB);
                    ConnectionSet.ProcessPane(left, newPolygon);

                    if (buildLog != null) buildLog.CleanServer(ptKeyA, ptKeyB);
                }
                // One match: extend the chain
                else if (nextMatch == ctxB)
                {
                    if (buildLog != null) buildLog.PublishAction(ctxA.index);

                    int indA = ctxA.index;

                    // If matchesPt1 is set, the chain end matched ptKeyA, so ptKeyB is the point
                    // to add. Otherwise ptKeyA is added.
                    Point intersect = ctxA.matchesPt1 ? ptKeyB : ptKeyA;
                    // If the head matched, every edit below happens at index 0. Otherwise edits
                    // happen at the last point.
                    bool reverse = ctxA.matchesHead;

                    OutlineResolver loopA = PackageSite.ProcessPane(chains, indA);

                    // shead and sftail are the matched end and its neighbour. slastPt and
                    // slastftail are the opposite end and its neighbour, in either orientation.
                    Point shead = reverse ? loopA[0] : loopA[loopA.Count - 1];
                    Point sftail = reverse ? loopA[1] : loopA[loopA.Count - 2];
                    Point slastPt = reverse ? loopA[loopA.Count - 1] : loopA[0];
                    Point slastftail = reverse ? loopA[loopA.Count - 2] : loopA[1];

                    if (MenuItem.DisableRegistry(sftail, shead, intersect))
                    {
                        if (reverse)
                        {
                            if (buildLog != null) buildLog.OrderIcon(ctxA.index, intersect);
                            EditorTree.ProcessPane(loopA, 0);
                        }
                        else
                        {
                            if (buildLog != null) buildLog.HideDeployment(ctxA.index, intersect);
                            EditorTree.ProcessPane(loopA, loopA.Count - 1);
                        }
                        // The neighbour now stands as the matched end, so the closing test below
                        // sees the chain after the edit.
                        shead = sftail;
                    }

                    // When the opposite end matches the new point, the loop is closed and
                    // intersect itself is never added.
                    if (MenuItem.DisableRegistry(slastPt, intersect))
                    {
                        // The log calls below still receive the index that indA held before this
                        // call.
                        PathCollection.ProcessPane(chains, indA);

                        // Same as the previous - but from the other end.
                        if (MenuItem.DisableRegistry(slastftail, slastPt, shead))
                        {
                            if (reverse)
                            {
                                if (buildLog != null) buildLog.HideDeployment(ctxA.index, shead);
                                EditorTree.ProcessPane(loopA, loopA.Count - 1);
                            }
                            else
                            {
                                if (buildLog != null) buildLog.OrderIcon(ctxA.index, shead);
                                EditorTree.ProcessPane(loopA, 0);
                            }
                        }

                        // Closed chain goes to the output
                        if (buildLog != null) buildLog.SaveServer(ctxA.index);
                        ConnectionSet.ProcessPane(regions, loopA);
                    }
                    else
                    {
                        // Not closed: intersect goes at the front when the head matched, and at
                        // the back when the tail matched.
                        if (reverse)
                        {
                            if (buildLog != null) buildLog.DeleteBuilder(ctxA.index, intersect);
                            FunctionSet.ProcessPane(loopA, 0, intersect);
                        }
                        else
                        {
                            if (buildLog != null) buildLog.DetachIcon(ctxA.index, intersect);
                            ResourceEventArgs.ProcessPane(loopA, intersect);
                        }
                    }
                }
                // Two matches: connect both chains
                else
                {
                    int indA = ctxA.index;
                    int indB = ctxB.index;

                    if (buildLog != null) buildLog.SearchToolbar(indA, indB);

                    // ordered picks which chain is turned around. In both same-end cases, the
                    // chain with the smaller ComponentOptions value is reversed.
                    bool ordered = ComponentOptions.ProcessPane(PackageSite.ProcessPane(chains, indA)) < ComponentOptions.ProcessPane(PackageSite.ProcessPane(chains, indB));

                    // AppendChain joins index1's tail to index2's head, so the argument order
                    // follows which ends matched.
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
                            // The segment links A's head to B's tail, so B goes first.
                            AppendChain(indB, indA);
                        }
                    }
                    else
                    {
                        if (ctxB.matchesHead)
                        {
                            // The segment links A's tail to B's head, so A goes first.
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
            // Chains still open after the last segment are not part of the result.
            return this.regions;


        }

        private void ReverseChain(int index)
        {
            if (buildLog != null) buildLog.ExtractTreeNode(index);

            ComponentLoader.ProcessPane(PackageSite.ProcessPane(this.chains, index));
        }

        /// <summary>
        /// Records a match in the slot that nextMatch names, then advances nextMatch. Returns true
        /// once both slots are filled so the caller stops scanning. It must not be called again
        /// after that, because nextMatch is then null.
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
        /// Joins the tail of chain index1 to the head of chain index2. Both indices must be valid
        /// in chains on entry.
        /// </summary>
        private void AppendChain(int index1, int index2)
        {
            OutlineResolver aIndLoop = PackageSite.ProcessPane(this.chains, index1);
            OutlineResolver bIndLoop = PackageSite.ProcessPane(this.chains, index2);

            Point sfinalPt = QueueCollection.ProcessPane(aIndLoop, aIndLoop.Count - 1);
            Point sftail = QueueCollection.ProcessPane(aIndLoop, aIndLoop.Count - 2);

            Point bhead = QueueCollection.ProcessPane(bIndLoop, 0);
            Point bfhead = QueueCollection.ProcessPane(bIndLoop, 1);

            // Each side of the seam is tested against the other chain's end before the chains are
            // joined.
            if (MenuItem.DisableRegistry(sftail, sfinalPt, bhead))
            {
                if (buildLog != null) buildLog.HideDeployment(index1, sfinalPt);
                EditorTree.ProcessPane(aIndLoop, aIndLoop.Count - 1);

                // The neighbour now counts as A's end, so the head-side test uses A as it stands
                // after the first edit.
                sfinalPt = sftail;
            }
            if (MenuItem.DisableRegistry(sfinalPt, bhead, bfhead))
            {
                if (buildLog != null) buildLog.OrderIcon(index2, bhead);
                EditorTree.ProcessPane(bIndLoop, 0);
            }
            // Logged before ProcessSite joins the chains and before index2 is handed to
            // PathCollection.
            if (buildLog != null) buildLog.PublishAction(index1, index2);
            ProcessSite.ProcessPane(aIndLoop, bIndLoop);
            PathCollection.ProcessPane(this.chains, index2);
        }

        /// <summary>
        /// One match slot. matchesHead means the index-0 end matched rather than the last point.
        /// matchesPt1 means that end matched ptKeyA rather than ptKeyB.
        /// </summary>
        private class Match
        {
            public int index;
            public bool matchesHead;
            public bool matchesPt1;
        }
    }
}
