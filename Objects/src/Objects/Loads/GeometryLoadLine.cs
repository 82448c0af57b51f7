using Microsoft.Xna.Framework;
using System;
using System.ComponentModel;
using UtilityLibrary.Tipi;

namespace Objects.Loads
{
    /// <summary>
    /// Classe che definisce una riga dei carichi geometrici ricavati dai modelli
    /// </summary>
    [System.Serializable]
    public class GeometryLoadLine
    {
        /// <summary>
        /// Chiave del template LOAD
        /// </summary>
        private int _loadTemplateLineKey;

        
        /// <summary>
        /// Coordinate di nodi del carico
        /// </summary>
        private Vector3[] _loadTemplateLinePoints;


        /// <summary>
        ///LoadLineKey
        /// </summary>
        [CategoryAttribute("Load")]
        [DisplayName("LoadLineKey")]
        [DescriptionAttribute("Lista di GeometryLoadLine")]
        [BrowsableAttribute(true)]
        public int LoadTemplateLineKey
        {
            get { return _loadTemplateLineKey; }
            set { _loadTemplateLineKey = value; }
        }

        /// <summary>
        /// Coordinate dei nodi del carico
        /// </summary>
        [Browsable(false)]
        public Vector3[] LoadTemplateLinePoints
        {
            // Returns the stored array itself, not a copy. A caller holding it sees edits made
            // through Nodo1X, Nodo1Y and Nodo1Z.
            get { return _loadTemplateLinePoints; }
            set { _loadTemplateLinePoints = value; }
        }



        /// <summary>
        /// Indica la coordinata X del nodo 1
        /// </summary>
        [CategoryAttribute("Load")]
        [DisplayName("Nodo1X")]
        [DescriptionAttribute("Nodo1X descr")]
        [BrowsableAttribute(true)]
        
        public float Nodo1X
        {
            // Reads point 0 only. If LoadTemplateLinePoints is set to null or to an empty array,
            // these accessors throw.
            get { return _loadTemplateLinePoints[0].X; }
            // Array elements are variables, so this changes the stored Vector3 in place rather
            // than a copy of it.
            set { _loadTemplateLinePoints[0].X = value; }
        }

        /// <summary>
        /// Indica la coordinata Y del nodo 1
        /// </summary>
        [CategoryAttribute("Load")]
        [DisplayName("Nodo1Y")]
        [DescriptionAttribute("Nodo1Y descr")]
        [BrowsableAttribute(true)]
        public float Nodo1Y
        {
            get { return _loadTemplateLinePoints[0].Y; }
            set { _loadTemplateLinePoints[0].Y = value; }
        }

        /// <summary>
        /// Indica la coordinata Z del nodo 1
        /// </summary>
        [CategoryAttribute("Load")]
        [DisplayName("Nodo1Z")]
        [DescriptionAttribute("Nodo1Z descr")]
        [BrowsableAttribute(true)]
        public float Nodo1Z
        {
            get { return _loadTemplateLinePoints[0].Z; }
            set { _loadTemplateLinePoints[0].Z = value; }
        }

        /// <summary>
        /// Allocates the two endpoints so the Nodo1 accessors work on a new object. Both points
        /// start at the origin.
        /// </summary>
        public GeometryLoadLine()
        {
            _loadTemplateLinePoints = new Vector3[2];
        }
    }
}
