/*
 * Stores polygon results as a tree: a PolyTree root owns a flat list of every node plus its
 * top-level children, and each PolyNode keeps its contour, its parent and its position among its
 * parent's children. Depth decides whether a node is a hole. Calling GetFirst and then GetNext
 * repeatedly walks the whole tree depth-first, parents before children. DoublePoint is a plain
 * pair of doubles that can be built from an IntPoint.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace TeltaZo.ClipperLib
{
    public class PolyTree : PolyNode
    {
        /// <summary>
        /// Flat list of every node at any depth; Total counts from it, while m_Childs holds only
        /// the top level.
        /// </summary>
        internal List<PolyNode> m_AllPolys = new List<PolyNode>();
        public PolyTree() { }
        public void Clear()
        {
            // Entries are nulled before the list is emptied, then the top-level children are
            // dropped too, leaving an empty tree.
            for (int i = 0; i < m_AllPolys.Count; i++)
                m_AllPolys[i] = null;
            m_AllPolys.Clear();
            m_Childs.Clear();
        }

        public PolyNode GetFirst()
        {
            if (m_Childs.Count > 0)
                return m_Childs[0];
            else
                return null;
        }
        public int Total
        {
            get
            {
                int result = m_AllPolys.Count;
                //with negative offsets, ignore the hidden outer polygon ...
                if (result > 0 && m_Childs[0] != m_AllPolys[0]) result--;
                return result;
            }
        }
    }

    public class PolyNode
    {
        internal PolyNode m_Parent;
        internal List<IntPoint> m_polygon = new List<IntPoint>();
        internal int m_Index;
        internal JoinType m_jointype;
        internal EndType m_endtype;
        internal List<PolyNode> m_Childs = new List<PolyNode>();
        /// <summary>
        /// Starts at true and flips once per ancestor, so a node directly under the root reports
        /// false (outer), its children true (hole), and so on alternating; a parentless node
        /// reports true.
        /// </summary>
        private bool IsHoleNode()
        {
            bool result = true;
            PolyNode node = m_Parent;
            while (node != null)
            {
                result = !result;
                node = node.m_Parent;
            }
            return result;
        }
        public int ChildCount
        {
            get { return m_Childs.Count; }
        }
        public List<IntPoint> Contour
        {
            get { return m_polygon; }
        }
        internal void AddChild(PolyNode Child)
        {
            int cnt = m_Childs.Count;
            m_Childs.Add(Child);
            Child.m_Parent = this;
            // The index equals the child's position in m_Childs because children are only
            // appended; GetNextSiblingUp relies on this to find the following sibling.
            Child.m_Index = cnt;
        }
        public PolyNode GetNext()
        {
            if (m_Childs.Count > 0)
                return m_Childs[0];
            else
                return GetNextSiblingUp();
        }
        /// <summary>
        /// Climbs until some ancestor has a later sibling: the last child of its parent defers to
        /// the parent, and reaching a parentless node ends the walk with null.
        /// </summary>
        internal PolyNode GetNextSiblingUp()
        {
            if (m_Parent == null)
                return null;
            else if (m_Index == m_Parent.m_Childs.Count - 1)
                return m_Parent.GetNextSiblingUp();
            else
                return m_Parent.m_Childs[m_Index + 1];
        }
        public List<PolyNode> Childs { get { return m_Childs; } }
        public PolyNode Parent { get { return m_Parent; } }
        public bool IsHole { get { return IsHoleNode(); } }
        #region private
        bool m_IsOpen;
        #endregion
        public bool IsOpen
        {
            get
            {
                return m_IsOpen;
            }
            set
            {
                m_IsOpen = value;
            }
        }
    }
 

    public struct DoublePoint
    {
        public double X;
        public double Y;
        public DoublePoint(double x = 0, double y = 0)
        {
            X = x; Y = y;
        }
        public DoublePoint(DoublePoint dp)
        {
            X = dp.X; Y = dp.Y;
        }
        public DoublePoint(IntPoint ip)
        {
            X = ip.X; Y = ip.Y;
        }
    };

}
