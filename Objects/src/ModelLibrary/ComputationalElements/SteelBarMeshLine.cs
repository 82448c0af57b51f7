using System.Collections.Generic;
using ModelLibrary;
using Microsoft.Xna.Framework;
using UtilityLibrary.Tipi;
using ModelLibrary.ComputationalElements;
using UtilityLibrary;
using System;

namespace ModelLibrary.ComputationalElements
{
	/// <summary>
	/// A line of wall bars stored as node pairs: entries 2i and 2i+1 of NodeKeys are the two ends
	/// of group i, so NodeKeys should hold an even count.
	/// </summary>
	public class SteelBarMeshLine : Objects.ComputationalElement
	{
        override public bool isMacroElement => false;

        override public Objects.ElementStates.BaseObjectStateDBclass state => null;

		private ElementTypeEnum _parentTypeElement;
		private int _parentKey;
		private List<int> _nodeKeys = new List<int>();
		/// <summary>
		/// C1 and C2 are the lengths cut off at the start and end of each pair before the span is
		/// divided; both default to 3.
		/// </summary>
		private float _c1 = 3.0f;
		private float _c2 = 3.0f;
		private float _d;
		private int _n;
		private int _materialKey;

		/// <summary>
		/// List of SpringReference, that
		/// include informations about RC Walls and SteelBar Keys
		/// </summary>
		private List<SpringReference> _springReferences = new List<SpringReference>();

		public ElementTypeEnum ParentTypeElement
		{
			get { return _parentTypeElement; }
			set { _parentTypeElement = value; }
		}

		public int ParentKey
		{
			get { return _parentKey; }
			set { _parentKey = value; }
		}

		public List<int> NodeKeys
		{
			get { return _nodeKeys; }
			set { _nodeKeys = value; }
		}

		public override int[] GetNodeKeysList()
		{
			return _nodeKeys.ToArray();
		}

		public float C1
		{
			get { return _c1; }
			set { _c1 = value; }
		}

		public float C2
		{
			get { return _c2; }
			set { _c2 = value; }
		}

		public int N
		{
			get { return _n; }
			set { _n = value; }
		}

		public float D
		{
			get { return _d; }
			set { _d = value; }
		}

		public int MaterialKey
		{
			get { return _materialKey; }
			set { _materialKey = value; }
		}

		public List<SpringReference> SpringReferences
		{
			get { return _springReferences; }
			set { _springReferences = value; }
		}

		/// <summary>
		/// Cross-section area of a round bar of diameter D, e.g. D = 2 gives about 3.14.
		/// </summary>
		public float A
		{
			get { return _d * _d * (float)Math.PI / 4.0f; }
		}

		/// <summary>
		/// Compute the distance between springs
		/// </summary>
		/// <param name="i"> group of node of SteelBarMeshLine </param>
		/// <returns> Distance </returns>
		public float dx(int i)
		{
			Vector3 pt1 = Model.GetIstance().Collections.Nodes[this._nodeKeys[2 * i]].Point;
			Vector3 pt2 = Model.GetIstance().Collections.Nodes[this._nodeKeys[2 * i + 1]].Point;
			// Divides the free span by N, so N = 0 gives infinity or NaN rather than an exception.
			// Example: length 106, C1 = C2 = 3, N = 4 gives 25.
			return ((pt1 - pt2).Length() - this._c1 - this._c2) / this._n;
		}

		/// <summary>
		/// Return the point of the node internal of SteelBar
		/// I compute the exact point, discretizing the coordinate
		/// of the conterpart
		/// </summary>
		/// <param name="i"></param>
		/// <param name="j"></param>
		/// <returns></returns>
		private Vector3 getBarPoint(int i, int j)
		{
            Vector3 p1, p2;

            // Order the two point of spring 
            // asle if the first point are internal
            if(i % 2 == 0)
            {
                p1 = Model.GetIstance().Collections.Nodes[this._nodeKeys[2 * i]].Point;
                p2 = Model.GetIstance().Collections.Nodes[this._nodeKeys[2 * i + 1]].Point;
            }
            else
            {
                p2 = Model.GetIstance().Collections.Nodes[this._nodeKeys[2 * i]].Point;
                p1 = Model.GetIstance().Collections.Nodes[this._nodeKeys[2 * i + 1]].Point;
            }
            var length = (p1 - p2).Length();
			// Uses N - 1 intervals so that j = 0 lands at C1 from p1 and j = N - 1 lands at C2
			// from p2. N = 1 divides by zero, and coincident nodes make length zero.
			float dx1 = (length - this._c1 - this._c2) / (this._n - 1);
            // Example: length 106, C1 = C2 = 3, N = 5 gives dx1 = 25, and j = 2 lies 53 from p1.
            return p1 + (p2 - p1) * (this._c1 + dx1 * j) / length;
		}

        /// <summary>
        /// Return a list of point coordinates. These coordinates are interested by 
        /// get the equivalent pressure force.
        /// </summary>
        /// <param name="j">
        /// Number of part of SteelBarLine that is interested e.g. if n = 4, 
        /// j = 1 represent the second part
        /// </param>
        /// <returns></returns>
        public List<Vector3> getBarPoints(int j)
        {
            List<Vector3> pts = new List<Vector3>();
            // Only j in 0..N-1 is accepted; anything else throws.
            if (j < 0 || j >= this._n)
            {
                throw new AccessViolationException();
            }

            // Builds one point per node pair; an odd trailing key is ignored.
            int groupNode = this._nodeKeys.Count / 2;
            for (int i = 0; i < groupNode; i++)
            {
                pts.Add(this.getBarPoint(i, j));
            }
            return pts;
        }

	}
}
