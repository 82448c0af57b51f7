using System.Collections.Generic;
using Microsoft.Xna.Framework;
using TeltaZo;
using UtilityLibrary;

namespace Objects
{
    /// <summary>
    /// Node-specific view over the keyed collection, adding coordinate extraction and centroid
    /// helpers.
    /// </summary>
    public class NodeCollection: ElementCollection<Node>
    {
        #region properties
        /// <summary>
        /// Return the element by position in Dictionary and not by key
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public new Node this[int i]
        {
            // Looks up by key, not by position, despite the summary. An absent key gives null.
            get
            {
                Node N = null;
                Collection.TryGetValue(i, out N);
                if (N == null)
                    return null;
                return N.GetAs<Node>();
            }
        }
        #endregion properties

        #region method
        /// <summary>
        /// Funzione che restituisce l'ultimo node nella collezione.
        /// </summary>
        /// <returns>Restituisce il node nella collezione che ha l'ultimo index. Se la collezione non contiene
        /// nessun node una null reference viene restituita.</returns>
        public Node LastNode()
        {
            // Node stored under the current highest key, or null when there is no node under that
            // key.
            return this[lastKey];
        }

        public Vector3[] GetArray()
        {
            Vector3[] result=null;

            // An empty collection gives null, not an empty array, so callers must check for null.
            if (Count>0)
            {
                result=new Vector3[Count];
                int i = 0;

                // Order follows dictionary enumeration, not key order.
                foreach (Node entry in Collection.Values)
                {
                    result[i++] = entry.Point;
                }
            }
            return result;
        }

        public List<Vector3> GetList()
        {
            List<Vector3> result = null;

            // Also gives null rather than an empty list when there are no nodes.
            if (Count > 0)
            {
                result = new List<Vector3>();

                foreach (Node entry in Collection.Values)
                {
                    result.Add( entry.Point);
                }
            }
            return result;
        }

        /// <summary>
        /// Calcola il baricentro per un piano
        /// </summary>
        /// <param name="nodeKeys">collection di chiavi dei nodi</param>
        /// <returns></returns>
        internal Vector3 BaricentricPoint(int[] nodeKeys)
        {
            // Arithmetic mean of the listed nodes' points. Points (0,0,0), (2,0,0) and (1,3,0)
            // give (1,1,0).
            Vector3 result;
            result = new Vector3();

            foreach (var key in nodeKeys)
            {
                // Every key must be present in the collection. A duplicated key counts its node
                // twice in the mean.
                result += Get(key).GetAs< Node>().Point;
            }

            // An empty key array divides by zero, and float division yields NaN components rather
            // than an exception.
            result /= nodeKeys.Length;

            return result;
        }
        #endregion method
    }
}
