using Microsoft.Xna.Framework;
using System;

namespace CommonObject
{
    /// <summary>
    /// Classe che gestice la lista degli OsnapPoint per il ObjectSnap
    /// </summary>
    public class OsnapPoint : IComparable<OsnapPoint>
    {
        /// <summary>
        /// Chiave dell'elemento a cui appartiene il punto
        /// </summary>
        public int Key { get; set; }
        /// <summary>
        /// Distanza tra punto la posizione del mouse
        /// </summary>
        public float Distance { get; set; }
        /// <summary>
        /// Punto di OSnapPoint
        /// </summary>
        public Vector3 Point { get; set; }
        /// <summary>
        /// Costruttore
        /// </summary>
        /// <param name="key">Key dell'elemento</param>
        /// <param name="distance">Distanza del punto dalla posizione del Mouse</param>
        /// <param name="point">Coordinate del punto</param>
        public OsnapPoint(int key, float distance, Vector3 point)
        {
            this.Key = key;
            this.Distance = distance;
            this.Point = point;
        }

        /// <summary>
        /// This is equivalent to Distance.CompareTo(other.Distance), so sorting is ascending and
        /// the point nearest the mouse comes first. A null other throws.
        /// </summary>
        public int CompareTo(OsnapPoint other)
        {
            return -(other.Distance.CompareTo(Distance));
        } 
    }
}
