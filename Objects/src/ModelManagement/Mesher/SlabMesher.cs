/*
 * Builds computational slab data from a geometric slab. AddSlab walks the slab's perimeter corner
 * to corner, using GetElementsOnEdge to chain the quads, vertices, frames and truss members (or
 * bare nodes) lying on each side. It then creates a Slab whose node keys, local axes and edge
 * download elements come from that walk. GetContourPoints separately computes points along two
 * opposite sides of a slab from the segments of the geometric frames on those sides, scaling one
 * side's subdivision onto the other when a frame is missing, and reports boxed segments at either
 * end through two flags. AddLinks and AddLink create nodes, constraint nodes and links with
 * consecutive keys in a shared sorted list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Objects;
using Matrix = Microsoft.Xna.Framework.Matrix;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using UtilityLibrary.Tipi;
using ModelLibrary;
using UtilityLibrary.Matematics;
using Objects.ComputationalElements;
using UtilityLibrary;
using Objects.Loads;

namespace ModelManagement.Mesher
{
    public static class SlabMesher
    {
        /// <summary>
        /// Corners in Gslab.NodeKeys are treated as a closed polygon, and each side is walked node
        /// by node. The nodes met (each once) and the elements met are gathered in walking order
        /// before the slab is built. There is one element entry per walked segment, null where no
        /// element joins two consecutive nodes.
        /// </summary>
        public static void AddSlab(System.Threading.CancellationToken ct, ref ModelLibrary.Collections Collections, GeometrySlab Gslab)
        {
            int i = 0;
            //creo i nodi ed elementi per il perimetro
            List<Node> nodesList = new List<Node>();
            List<Element> elementList = new List<Element>();

            // Per-side results are keyed by corner index i, so side i runs from corner i to corner
            // i+1.
            SortedList<int, List<Node>> nodesOnEdgeList = new SortedList<int, List<Node>>();
            SortedList<int, List<Element>> elementsOnEdgeList = new SortedList<int, List<Element>>();

            for (i = 0; i < Gslab.NodeKeys.Count; i++)
            {
                // The last corner pairs with corner 0 so the polygon closes; with 4 corners, i = 3
                // gives ii = 0.
                int ii = i + 1 < Gslab.NodeKeys.Count ? i + 1 : 0;
                Node n1 = Collections.Nodes[Gslab.NodeKeys[i]].GetAs<Node>();
                Node n2 = Collections.Nodes[Gslab.NodeKeys[ii]].GetAs<Node>();
                List<Node> nodesOnEdge; List<Element> elementsOnEdge;
                GetElementsOnEdge(Collections,n1, n2, out nodesOnEdge, out elementsOnEdge);
                nodesOnEdgeList.Add(i, nodesOnEdge);
                elementsOnEdgeList.Add(i, elementsOnEdge);
                // Each side starts with the node that ended the previous side, so the Contains
                // check keeps shared corners from being listed twice. Elements are appended
                // unchecked, so element k is the segment leaving nodesList[k] (the last one
                // returns to nodesList[0]) as long as only corners repeat.
                foreach (Node nn in nodesOnEdge) { if (!nodesList.Contains(nn)) nodesList.Add(nn); }
                foreach (Element ee in elementsOnEdge) { elementList.Add(ee); }
            }
            // The node layer falls back to 1 when the layers collection has no key for
            // LayerSetting.Node.
            int levelKeyNode = 1;
            var levelKeyNodeTemp = Collections.Layers.getLayerKey(LayerSetting.Node);
            if (levelKeyNodeTemp.HasValue)
                levelKeyNode = levelKeyNodeTemp.Value;

            Objects.ComputationalElements.Slab cSlab = new Objects.ComputationalElements.Slab();
            int count = nodesList.Count;
            cSlab.NodeKeys = new int[count];
            i = 0;
            Vector3 center = Vector3.Zero;
            Vector3 e1 = Vector3.Zero;
            Vector3 e2 = Vector3.Zero;
            Vector3 e3 = Vector3.Zero;
            // One pass sums positions for the centroid and builds two edge directions from the
            // first node: e1 toward the second node and e2 toward the last node, since both start
            // as minus the first point.
            foreach (Node n in nodesList)
            {
                n.LayerKey = levelKeyNode;
                center += n.Point;
                if (i == 0)
                {
                    e1 = -n.Point;
                    e2 = -n.Point;
                }
                if (i == 1)
                    e1 += n.Point;
                if (i == nodesList.Count - 1)
                    e2 += n.Point;
                cSlab.NodeKeys[i++] = n.Key;
            }
            center /= count;
            e1.Normalize();
            e2.Normalize();
            // e3 is the normal of the plane spanned by the two edges, and e2 is then recomputed as
            // e3 × e1 so the axes are orthonormal even when the sides are not square. Example:
            // first node (0,0,0), second (2,0,0), last (1,3,0) gives e1=(1,0,0), e3=(0,0,1),
            // e2=(0,1,0).
            e3 = Vector3.Cross(e1, e2);
            e3.Normalize();
            e2 = Vector3.Cross(e3, e1);
            e2.Normalize();
            //salvataggio vettori baricentrici
            cSlab.ReferenceSystem.Set(e1, e2, e3, center);
            cSlab.ParentKey = Gslab.Key;
            cSlab.ParentTypeElement = Gslab.TypeElem;
            cSlab.SectionKey = Gslab.SectionKey;
            cSlab.LayerKey = Collections.Layers.LayerCurrent;
            // The slab gets its key from Collections here, before its edges are read. That key is
            // recorded on the geometric slab as one of its computational slabs.
            cSlab.AddInCollection(Collections);
            Gslab.SlabKeys.Add(cSlab.Key);

            // SlabEdge.Key is used directly as an index into elementList, so it must follow the
            // walking order above. A null entry (a segment crossed with no element) gives that
            // edge no download element.
            foreach (SlabEdge SlabEdge in cSlab.SlabEdges)
            {
                Element e = elementList[SlabEdge.Key];
                if (e != null) SlabEdge.DownloadElements.Add(new KeyElementTypePair(e.Key, e.TypeElem));
            }
        }

        /// <summary>
        /// Steps from n1 toward n2 one node at a time. At each step the connected quads, vertices,
        /// frames and truss members are tried in that order, then any computational node in line;
        /// if none matches, the walk jumps straight to n2. Every step adds one node and one element
        /// (possibly null), so nodesOnEdge ends one entry longer than elementsOnEdge. It is just
        /// [n1] when n1 and n2 are the same object.
        /// </summary>
        public static void GetElementsOnEdge(ModelLibrary.Collections Collections, Node n1, Node n2,out List<Node> nodesOnEdge , out List<Element> elementsOnEdge)
        {
            nodesOnEdge = new List<Node>();
            elementsOnEdge = new List<Element>();
            nodesOnEdge.Add(n1);
            Node nS = n1;
            // The loop ends by reference equality, so the walk must reach the very Node instance
            // n2, not merely a node at the same point.
            while (!ReferenceEquals(nS, n2))
            {
                if (GetElementsOnEdge(Collections, Collections.Quads, nS.QuadConnected.ToList(),ref nS, ref n2, ref nodesOnEdge, ref elementsOnEdge))
                    continue;
                if (GetElementsOnEdge(Collections, Collections.Vertices, nS.VertexConnected.ToList(), ref nS, ref n2, ref nodesOnEdge, ref elementsOnEdge))
                    continue;
                if (GetElementsOnEdge(Collections, Collections.Frames, nS.FrameConnected.ToList(), ref nS, ref n2, ref nodesOnEdge, ref elementsOnEdge))
                    continue;
                if (GetElementsOnEdge(Collections, Collections.Truss, nS.TrussConnected.ToList(), ref nS, ref n2, ref nodesOnEdge, ref elementsOnEdge))
                    continue;
                if (GetNodesOnEdge(Collections, Collections.Truss, nS.TrussConnected.ToList(), ref nS, ref n2, ref nodesOnEdge, ref elementsOnEdge))
                    continue;
                nS = n2;
                nodesOnEdge.Add(n2);
                elementsOnEdge.Add(null);
            }
        }
        /// <summary>
        /// Takes the first node, of the first connected element, for which AlignNodes(node, n, n2)
        /// returns 1 or 3. That node becomes the new n, and the element is recorded as the segment
        /// reaching it. Returns false, leaving n and both lists unchanged, when no connected
        /// element has such a node.
        /// </summary>
        private static bool GetElementsOnEdge<T>(ModelLibrary.Collections Collections, ElementCollection<T> elements, List<int> elementConnected, ref Node n, ref Node n2,  ref List<Node> nodesOnEdge, ref List<Element> elementsOnEdge) where T : Element
        {

            bool ok = false, next = true;
            foreach (int e in elementConnected)
            {
                Element el = elements.Get(e);
                foreach (int i in el.GetNodeKeysList())
                {
                    Node n1 = Collections.Nodes[i];
                    int res = UtilityLibrary.Matematics.Operations.AlignNodes(n1.Point,n.Point, n2.Point);
                    if (res == 1 || res==3)
                    {
                        elementsOnEdge.Add(el);
                        nodesOnEdge.Add(n1);
                        n = n1;
                        next = false;
                        ok = true;
                        break;
                    }
                }
                // A match ends both loops, so at most one node and one element are added per call.
                if (!next)
                    break;
            }
            return ok;
        }
        /// <summary>
        /// Scans every computational node in Collections rather than connected elements, looking
        /// for nodes that AlignNodes accepts against n and n2. It moves n to the accepted node
        /// nearest n along n→n2 and records a null element for that step. Returns false with
        /// nothing changed when no node is accepted.
        /// </summary>
        private static bool GetNodesOnEdge<T>(ModelLibrary.Collections Collections, ElementCollection<T> elements, List<int> elementConnected, ref Node n, ref Node n2, ref List<Node> nodesOnEdge, ref List<Element> elementsOnEdge) where T : Element
        {
            SortedList<float, Node> NodesSL = new SortedList<float, Node>();

            bool ok = false;
            Vector3 axes_n = n2.Point - n.Point;
            axes_n.Normalize();
            foreach (Node n1 in Collections.Nodes.Collection.Values)
            {
                if (n1.IsComputational)
                {
                    int res = UtilityLibrary.Matematics.Operations.AlignNodes(n1.Point, n.Point, n2.Point);
                    if (res == 1 || res == 3)
                    {
                        // l is the signed distance of n1 from n along the unit direction to n2;
                        // n=(0,0,0), n2=(4,0,0), n1=(1,2,0) gives l=1. Nodes at equal l keep the
                        // first found, and the SortedList puts the smallest l first.
                        float l = Vector3.Dot(n1.Point - n.Point, axes_n);
                        if (!NodesSL.ContainsKey(l))
                            NodesSL.Add(l, n1);                        
                    }
                }
            }
            if(NodesSL.Count>0)
            {
                n= NodesSL.First().Value;
                nodesOnEdge.Add(n);
                elementsOnEdge.Add(null);
                ok = true;               
            }
            return ok;
        }
        /// <summary>
        /// Splits the offset p1→p2 into a part along the slab's E3 axis (vV, the projection when E3
        /// has unit length) and the rest (vH), joined at the corner p3 = p1 + vH. This makes a
        /// horizontal link p1→p3 with angle 0 and a vertical link p3→p2 with the given angle, each
        /// only if non-zero in length. Example: E3=(0,0,1), p1=(0,0,0), p2=(2,0,3) gives
        /// vV=(0,0,3), vH=(2,0,0), p3=(2,0,0).
        /// </summary>
        private static void AddLinks(GeometrySlab Gslab, Vector3 p1, Vector3 p2, ref int lastKey, 
            ref SortedList<int, Element> tempSortedElements, bool LinksAtTheCorner, float angle)
        {
            Vector3 vV = Vector3.Dot(p2 - p1, Gslab.ReferenceSystemE3) * Gslab.ReferenceSystemE3;
            Vector3 vH = (p2 - p1) - (vV);
            Vector3 p3 = p1 + vH;

            if (vH.Length() > 0)
                AddLink(Gslab, p1, p3, LinkTypeBradeviaEnum.Horizontal, 
                    ref lastKey, ref tempSortedElements, LinksAtTheCorner, 0);
            if (vV.Length() > 0)
                AddLink(Gslab, p3, p2, LinkTypeBradeviaEnum.Vertical,
                    ref lastKey, ref tempSortedElements, LinksAtTheCorner, angle);
        }
        /// <summary>
        /// Takes five consecutive keys from lastKey: node, NodeC, node, NodeC, then link. From
        /// lastKey = 10 the nodes get 11 and 13, the NodeCs 12 and 14, the link 15, and lastKey
        /// ends at 15. SortedList.Add throws if any key is already present. Each NodeC has its node
        /// as master and the link as slave.
        /// </summary>
        private static void AddLink(GeometrySlab Gslab, Vector3 p1, Vector3 p2, LinkTypeBradeviaEnum LinkTypeBradevia, ref int lastKey, ref SortedList<int, Element> tempSortedElements, bool LinksAtTheCorner, float angle)
        {           
            Node n1 = new Node(++lastKey, p1); tempSortedElements.Add(n1.Key, n1);
            NodeC nc1 = new NodeC() { NodeKey = n1.Key }; nc1.Key = ++lastKey; nc1.MasterElements.Add(new KeyElementTypePair(n1.Key, n1.TypeElem));
            tempSortedElements.Add(nc1.Key, nc1);

            Node n2 = new Node(++lastKey, p2); tempSortedElements.Add(n2.Key, n2);
            NodeC nc2 = new NodeC() { NodeKey = n2.Key }; nc2.Key = ++lastKey; nc2.MasterElements.Add(new KeyElementTypePair(n2.Key, n2.TypeElem));
            tempSortedElements.Add(nc2.Key, nc2);

            Link l = new Link();            
            l.NodeKey1 = n1.Key;
            l.NodeKey2 = n2.Key;
            l.NodeCKey1 = nc1.Key;
            l.NodeCKey2 = nc2.Key;
            l.LinkType = LinkTypeBradevia;

            // A vertical link not at a corner is made rigid in direction 3 with stiffness value 0.
            if (LinkTypeBradevia == LinkTypeBradeviaEnum.Vertical)
            {
                if (!LinksAtTheCorner)
                {
                    l.StiffnessType3 = StiffnessLinkTypeEnum.Rigid;
                    l.Stiffness3 = 0;
                }        
            }
            // A zero-length link has no direction of its own, so its first axis falls back to the
            // slab's E3.
            if ((n2.Point - n1.Point).Length() > 0)
                l.ReferenceSystemE1 = Vector3.Normalize(n2.Point - n1.Point);
            else
                l.ReferenceSystemE1 = Gslab.ReferenceSystemE3;
            l.ReferenceSystemOrigin = n1.Point;
            l.LocalAxesAngle = angle;

            l.Key = ++lastKey;
            l.ParentKey = Gslab.Key;
            l.ParentTypeElement = Gslab.TypeElem;
            tempSortedElements.Add(l.Key, l);
            // The NodeCs get the link as slave only now, because the link's key is assigned just
            // above.
            tempSortedElements[nc1.Key].GetAs<NodeC>().SlaveElements.Add(new KeyElementTypePair(l.Key, l.TypeElem));
            tempSortedElements[nc2.Key].GetAs<NodeC>().SlaveElements.Add(new KeyElementTypePair(l.Key, l.TypeElem));
        }

        /// <summary>
        /// Fills listNode with points along one side (frame Gfkey, else segment p1→p2) and
        /// listOppNode with points along the opposite side (frame GfKeyOpp, else p4→p3). A side
        /// without a frame borrows the other frame's subdivision scaled to its own length; with
        /// neither frame each side gets only its end points. Rigid1 and Rigid2 flag Boxes segments
        /// found before or after the placed points; which flag means which end depends on walking
        /// direction.
        /// </summary>
        public static void GetContourPoints(ModelLibrary.Collections Collections, int Gfkey, int GfKeyOpp
            , ref List<Vector3> listNode, ref List<Vector3> listOppNode, ref List<int> numberNodeForEachEdge
            , GeometrySlab gs, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, bool dir1
            , out bool Rigid1, out bool Rigid2)
        {
            //Tronchi di frame

            GeometryFrame gframe = null; GeometryFrame gframeOpp = null; 
            // Both flags start false and are only set true below. A key missing from
            // GeometryFrames leaves that frame null, and the fallback is used for that side.
            Rigid1 = Rigid2 = false;
            if (Collections.GeometryFrames.Collection.ContainsKey(Gfkey))
                gframe = Collections.GeometryFrames.Collection[Gfkey].GetAs<GeometryFrame>();
            if (Collections.GeometryFrames.Collection.ContainsKey(GfKeyOpp))
                gframeOpp = Collections.GeometryFrames.Collection[GfKeyOpp].GetAs<GeometryFrame>();
          
            //Reference system dei frame
            ReferenceSystem rs1 = null, rs2=null;
            //variabili di temp
            int counter = 0; float L;

            //determino la posizione II del frame e la loro Rigidezza
            if (gframe != null)
            {
                //Reference System sezione trave
                rs1 = gframe.ReferenceSystem;
                FrameSegment fs = null;
                // Segments are walked in reverse when the frame's local x runs against the slab
                // axis chosen by dir1 (e1 when true, e2 when false), so points follow that axis.
                int from = 0, to = gframe.FrameSegments.Count, dir = 1;
                Vector3 abc = gs.ReferenceSystem.e1;
                if (!dir1) abc = gs.ReferenceSystem.e2;
                if (Vector3.Dot(rs1.e1, abc) < 0)
                {
                    to = 0;
                    from = gframe.FrameSegments.Count - 1;
                    dir = -1;
                }
                // Each non-box segment contributes its start in walking order (X1 forward, X2
                // backward), taken on the frame's local x-axis and converted to global. counter
                // counts points so far and tells whether a box lies before or after them.
                for (int i = from; dir > 0 ? i < to : i >= to; i += dir)
                {
                    var item = gframe.FrameSegments.Collection.ElementAt(i);
                    FrameSegment freset = (item.Value as FrameSegment);
                    if (freset.FrameSegmentType == FrameSegmentTypeEnum.Boxes)
                    {
                        // With dir1, a box before any point sets Rigid1 when walking forward and
                        // Rigid2 when walking backward, and a box after points sets the other
                        // flag; without dir1 this mapping is swapped.
                        if (dir1)
                        {
                            if (dir > 0)
                            {
                                if (counter == 0)
                                    Rigid1 = true;
                                if (counter > 0)
                                    Rigid2 = true;
                            }
                            else
                            {
                                if (counter == 0)
                                    Rigid2 = true;
                                if (counter > 0)
                                    Rigid1 = true;
                            }
                        }
                        else
                        {
                            if (dir < 0)
                            {
                                if (counter == 0)
                                    Rigid1 = true;
                                if (counter > 0)
                                    Rigid2 = true;
                            }
                            else
                            {
                                if (counter == 0)
                                    Rigid2 = true;
                                if (counter > 0)
                                    Rigid1 = true;
                            }
                        }
                    }
                    else
                    {
                        fs = freset;
                        Vector3 pt;
                        if (dir1)
                        {
                            if (dir > 0)
                                pt = new Vector3(freset.X1, 0, 0);
                            else
                                pt = new Vector3(freset.X2, 0, 0);
                        }
                        else
                        {
                            if (dir > 0)
                                pt = new Vector3(freset.X1, 0, 0);
                            else
                                pt = new Vector3(freset.X2, 0, 0);
                        }
                        pt = gframe.ReferenceSystem.GetVector3InGlobalReferenceSystem(pt);
                        listNode.Add(pt);
                        counter++;
                    }
                }
                // The far end of the last non-box segment closes the list, so n non-box segments
                // give n + 1 points. When every segment is a box, no point is added.
                if(fs!=null)
                {
                    if (dir1)
                    {
                        if (dir > 0)
                            listNode.Add(gframe.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(fs.X2, 0, 0)));
                        else
                            listNode.Add(gframe.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(fs.X1, 0, 0)));
                    }
                    else
                    {
                        if (dir > 0)
                            listNode.Add(gframe.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(fs.X2, 0, 0)));
                        else
                            listNode.Add(gframe.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(fs.X1, 0, 0)));
                    }
                    counter++;
                }                            
            }
            else
            {
                //Reference system della trave                
                rs1 = new ReferenceSystem(gs.ReferenceSystem);
                // With no frame, a local system is built on p1→p2 keeping the slab's e3, with e2 =
                // e3 × e1.
                rs1.Origin = p1;
                rs1.e1 = Vector3.Normalize(p2 - p1);
                rs1.e2 = Vector3.Cross(rs1.e3, rs1.e1);

                L = (p2 - p1).Length();
                if (gframeOpp == null)
                {
                    listNode.Add(p1); listNode.Add(p2); counter = 2;
                }
                else
                {
                    // The opposite frame's segment stations are rescaled from its total length l
                    // to this side's length L. Example: l = 6 with segments starting at 0, 2 and 4
                    // and ending at 6, and L = 3, gives points at 0, 1, 2 and 3 along p1→p2.
                    float l = gframeOpp.FrameSegments.GetLength();
                    FrameSegment fs = null;
                    foreach (FrameSegment f in gframeOpp.FrameSegments.Collection.Values)
                    {
                        if (f.FrameSegmentType == FrameSegmentTypeEnum.Boxes)
                        {
                            // Segments are taken in collection order here. If p1→p2 runs against
                            // the slab axis chosen by dir1, a leading box sets Rigid1; otherwise
                            // it sets Rigid2. A trailing box sets the other flag.
                            Vector3 abc = -gs.ReferenceSystem.e1;
                            if (!dir1) abc = -gs.ReferenceSystem.e2;
                            if (Vector3.Dot(rs1.e1, abc) > 0)
                            {
                                if (counter == 0)
                                    Rigid1 = true;
                                if (counter > 0)
                                    Rigid2 = true;
                            }
                            else
                            {
                                if (counter == 0)
                                    Rigid2 = true;
                                if (counter > 0)
                                    Rigid1 = true;
                            }                              
                        }
                        else
                        {
                            fs = f;
                            Vector3 pt = new Vector3(f.X1*L/l, 0, 0);
                            pt = rs1.GetVector3InGlobalReferenceSystem(pt);
                            listNode.Add(pt);
                            counter++;
                        }
                    }
                    if (fs != null)
                    {
                        Vector3 pt = new Vector3(fs.X2 * L / l, 0, 0);
                        pt = rs1.GetVector3InGlobalReferenceSystem(pt);
                        listNode.Add(pt);
                        counter++;
                    }
                }
            }
            //determino la posizione dei nodi sull'elemento trave opposto
            int ns = counter;
            // ns is the first side's point count. counter keeps rising for opposite points, so
            // counter == ns below means no opposite point is placed yet.
            if (gframeOpp != null)
            {
                rs2 = gframeOpp.ReferenceSystem;
                BaseObject[] ffrs = gframeOpp.FrameSegments.Collection.Values.ToArray();
                FrameSegment fs = null;
                int from = 0, to = ffrs.Length, dir = 1;
                Vector3 abc = gs.ReferenceSystem.e1;
                if (!dir1) abc = gs.ReferenceSystem.e2;
                // Same reversal test as the first side, against the opposite frame's own axis.
                if (Vector3.Dot(rs2.e1, abc) < 0)
                {
                    to = 0;
                    from = ffrs.Length - 1;
                    dir = -1;
                }
                for (int i = from; from < to ? i < to : i >= to; i += dir)
                {
                    FrameSegment freset = ffrs[i] as FrameSegment;

                    if (freset.FrameSegmentType == FrameSegmentTypeEnum.Boxes)
                    {    
                        // On the opposite frame the flag depends only on walking direction: a
                        // leading box sets Rigid1 forward and Rigid2 backward.
                        if (dir > 0)
                        {
                            if (counter == ns)   Rigid1 = true;
                            if (counter > ns)  Rigid2 = true;
                        }
                        else
                        {
                            if (counter == ns)  Rigid2 = true;
                            if (counter > ns)  Rigid1 = true;
                        }
                    }
                    else
                    {
                        fs = freset;
                        Vector3 pt;
                        if (dir1)
                        {
                            if (dir > 0)
                                pt = new Vector3(freset.X1, 0, 0);
                            else
                                pt = new Vector3(freset.X2, 0, 0);
                        }
                        else
                        {
                            if (dir > 0)
                                pt = new Vector3(freset.X1, 0, 0);
                            else
                                pt = new Vector3(freset.X2, 0, 0);
                        }
                        pt = gframeOpp.ReferenceSystem.GetVector3InGlobalReferenceSystem(pt);
                        listOppNode.Add(pt);
                        counter++;
                    }
                }
                // The closing point is added as on the first side, but counter is not advanced for
                // it.
                if (fs != null)
                {
                    if (dir1)
                    {
                        if (dir > 0)
                            listOppNode.Add(gframeOpp.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(fs.X2, 0, 0)));
                        else
                            listOppNode.Add(gframeOpp.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(fs.X1, 0, 0)));
                    }
                    else
                    {
                        if (dir > 0)
                            listOppNode.Add(gframeOpp.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(fs.X2, 0, 0)));
                        else
                            listOppNode.Add(gframeOpp.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(fs.X1, 0, 0)));
                    }
                }
            }
            else
            {
                //Reference system della trave                
                rs2 = new ReferenceSystem(rs1);
                // Without an opposite frame the axis runs p4→p3. It is turned to start at p3 when
                // that would oppose the first side, so both sides advance the same way; a records
                // the turn for the flags.
                rs2.Origin = p4;
                rs2.e1 = Vector3.Normalize(p3 - p4);
                rs2.e2 = Vector3.Cross(rs2.e3, rs2.e1);

                L = (p3 - p4).Length();

                bool a = false;
                if (Vector3.Dot(rs1.e1, rs2.e1) < 0)
                {
                    a = true;
                    rs2.Origin = p3;
                    rs2.e1 = Vector3.Normalize(p4 - p3);
                    rs2.e2 = Vector3.Cross(rs2.e3, rs2.e1);
                }

                if (gframe == null)
                {
                    // With neither frame the corners are listed as p4 then p3, whatever the value
                    // of a.
                    listOppNode.Add(p4); listOppNode.Add(p3);
                }
                else
                {
                    // The first frame's segment stations are rescaled to this side's length L, as
                    // for the first side above.
                    float l = gframe.FrameSegments.GetLength();
                    FrameSegment fs = null;
                    foreach (FrameSegment f in gframe.FrameSegments.Collection.Values)
                    {
                        if (f.FrameSegmentType == FrameSegmentTypeEnum.Boxes)
                        {
                            // A leading box sets Rigid1 unless the axis was turned, in which case
                            // it sets Rigid2.
                            if (!a)
                            {
                                if (counter == ns) Rigid1 = true;
                                if (counter > ns) Rigid2 = true;
                            }
                            else
                            {
                                if (counter == ns) Rigid2 = true;
                                if (counter > ns) Rigid1 = true;
                            }
                        }
                        else
                        {
                            fs = f;
                            Vector3 pt = new Vector3(f.X1 * L / l, 0, 0);
                            pt = rs2.GetVector3InGlobalReferenceSystem(pt);
                            listOppNode.Add(pt);
                            counter++;
                        }
                    }
                    if (fs != null)
                    {
                        Vector3 pt = new Vector3(fs.X2 * L / l, 0, 0);
                        pt = rs2.GetVector3InGlobalReferenceSystem(pt);
                        listOppNode.Add(pt);
                    }
                }
            }
            // One entry per call: ns, the number of points placed on the first side, closing point
            // included.
            numberNodeForEachEdge.Add(ns);
        }
    }
}
