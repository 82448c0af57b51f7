/*
 * Holds a point of the model where the response is read: its position, the element it belongs to
 * (type, key and vertex index), a parent element, a description, a mass, and U, V and A arrays of
 * three components each. The stored data lives in private fields behind public properties. A
 * second set of private, Serialize-tagged properties flattens the arrays and converts the
 * position, so the serializer only deals with scalar and Point3d values. IsValid checks the U
 * components and the mass. GetPosition, GetElement and ToString build text labels from the element
 * type, key and vertex index, and CopyFrom moves another point's data into this instance.
 */
using System;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using TeltaZo;
using Objects.ElementStates;
using XNALibrary;

namespace Objects.Analyses
{
    /// <summary>
    /// Punto notevole di rilevazione della risposta
    /// </summary>
    [Serializable]
    public class ModelPoint : BaseObjectStateDBclass
    {
        #region Serializzazione

        /// <summary>
        /// Exposes Point to the serializer in Point3d form, converting through ToPlot and ToXNA on
        /// every get and set, so no separate copy is kept.
        /// </summary>
        [Serialize("Point", true)]
        public Point3d point
        {
            get { return Point.ToPlot(); }
            set { Point = value.ToXNA(); }
        }

        /// <summary>
        /// Stores ElementKey under the tag "IdElement"; ElementKey is also tagged "ElementKey", so
        /// the same value is written under both names.
        /// </summary>
        [Serialize("IdElement", true)]
        int idElement
        {
            get { return ElementKey; }
            set { ElementKey = value; }
        }

        /// <summary>
        /// The nine private properties that follow present U, V and A to the serializer as scalars,
        /// reading and writing indices 0 to 2 in place, so each array must have at least three
        /// elements whenever the point is serialized or deserialized.
        /// </summary>
        [Serialize("Ux", true)]
        double ux { get { return U[0]; } set { U[0] = value; } }
        [Serialize("Uy", true)]
        double uy { get { return U[1]; } set { U[1] = value; } }
        [Serialize("Uz", true)]
        double uz { get { return U[2]; } set { U[2] = value; } }

        [Serialize("Vx", true)]
        double vx { get { return V[0]; } set { V[0] = value; } }
        [Serialize("Vy", true)]
        double vy { get { return V[1]; } set { V[1] = value; } }
        [Serialize("Vz", true)]
        double vz { get { return V[2]; } set { V[2] = value; } }

        [Serialize("Ax", true)]
        double ax { get { return A[0]; } set { A[0] = value; } }
        [Serialize("Ay", true)]
        double ay { get { return A[1]; } set { A[1] = value; } }
        [Serialize("Az", true)]
        double az { get { return A[2]; } set { A[2] = value; } }

        [Serialize("ElementType", true)]
        public ElementTypeEnum elementType { get { return ElementType; } set { ElementType = value; } }

        [Serialize("ParentKey", true)]
        public int parentKey { get { return Key; } set { Key = value; } }

        #endregion

        #region Dati salvati e mantenuti in memoria
        ElementTypeEnum _elementType;
        int _elementKey;
        /// <summary>
        /// Defaults to "_", so a point that never gets a description still has a non-empty one.
        /// </summary>
        string _description = "_";
        int _idVertex;
        int _parentElementKey;
        ElementTypeEnum _parentElementType;
        #endregion

        #region Variabili in memoria agevolanti la ricerca

        /// <summary>
        /// Punto fisico [Space: Global; Cord: Cartesian]
        /// </summary>
        [SavedToDb("dbo.ModelPoint")]
        [Name("Point")]
        public Microsoft.Xna.Framework.Vector3 Point
        {
            get { return _point; }
            set { _point = value; }
        }
        Microsoft.Xna.Framework.Vector3 _point;

        /// <summary>
        /// Key del parent element
        /// </summary>
        [SavedToDb("dbo.ModelPoint")]
        [Serialize("ParentElementKey", true)]
        public int ParentElementKey
        {
            get { return _parentElementKey; }
            set { _parentElementKey = value; }
        }

        /// <summary>
        /// Tipo di Element (es. Strut (SrutElement))
        /// </summary>
        [SavedToDb("dbo.ModelPoint")]
        [Serialize("ParentElementType", true)]
        public ElementTypeEnum ParentElementType
        {
            get { return _parentElementType; }
            set { _parentElementType = value; }
        }

        /// <summary>
        /// Descrizione testuale del punto
        /// </summary>
        [SavedToDb("dbo.ModelPoint")]
        [Serialize("Description", true)]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Se parentElement, === 0 baricentro, > 0 vertici  (1 a n = vertici con numerazione BaseElement.GetStateVertices())
        /// </summary>
        [SavedToDb("dbo.ModelPoint")]
        [Serialize("IdVertex", true)]
        public int IdVertex
        {
            get { return _idVertex; }
            set { _idVertex = value; }
        }

        /// <summary>
        /// U, V and A start as three-element arrays, so the indexed accessors above work straight
        /// after construction; their setters accept any array and don't check its length.
        /// </summary>
        double[] _u = new double[3];
        /// <summary>
        /// Spostamenti UG
        /// </summary>
        public double[] U
        {
            get { return _u; }
            set { _u = value; }
        }

        double[] _v = new double[3];
        /// <summary>
        /// Velocità
        /// </summary>
        public double[] V
        {
            get { return _v; }
            set { _v = value; }
        }

        double[] _a = new double[3];
        /// <summary>
        /// Accelerazioni
        /// </summary>
        public double[] A
        {
            get { return _a; }
            set { _a = value; }
        }

        /// <summary>
        /// Spostamenti UG in forma vettoriale
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 U_Vect
        {
            // The getter narrows each double to float, so precision is lost, while the setter
            // writes into the existing _u array rather than replacing it. For example, a stored
            // 0.1 comes back as 0.1f, and setting it again stores 0.100000001490116.
            get { return new Microsoft.Xna.Framework.Vector3(Convert.ToSingle(_u[0]), Convert.ToSingle(_u[1]), Convert.ToSingle(_u[2])); }
            set { _u[0] = value.X; _u[1] = value.Y; _u[2] = value.Z; }
        }

        /// <summary>
        /// Tipo di Element (es. Strut (SrutElement))
        /// </summary>
        public ElementTypeEnum ElementType_
        {
            // Reads and writes the same field as ElementType but has no save or serialize
            // attributes.
            set { _elementType = value; }
            get { return _elementType; }
        }

        /// <summary>
        /// Tipo di Element (es. Strut (SrutElement))
        /// </summary>
        [SavedToDb("dbo.ModelPoint")]
        [Serialize("ElementType", true)]
        public ElementTypeEnum ElementType
        {
            set { _elementType = value; }
            get { return _elementType; }
        }

        /// <summary>
        /// Key del oggetto
        /// </summary>
        public int ElementKey_
        {
            // Shares _elementKey with ElementKey, without any persistence attributes.
            set { _elementKey = value; }
            get { return _elementKey; }
        }

        /// <summary>
        /// Key del oggetto
        /// </summary>
        [SavedToDb("dbo.ModelPoint")]
        [Serialize("ElementKey", true)]
        public int ElementKey
        {
            set { _elementKey = value; }
            get { return _elementKey; }
        }

        /// <summary>
        /// Massa del punto
        /// </summary>
        [SavedToDb("dbo.ModelPoint")]
        [Serialize("Mass", true)]
        public float Mass
        {
            get { return _mass; }
            set { _mass = value; }
        }
        float _mass;

        #endregion

        /// <summary>
        /// default constructor
        /// </summary>
        public ModelPoint() : base()
        {
            // Passes ElementTypeEnum.ModelPoint to the base Init.
            Init(ElementTypeEnum.ModelPoint);
        }

        /// <summary>
        /// Ritorna vero se le grandezze principali sono calcolate
        /// </summary>
        /// <returns></returns>
        public override bool IsValid()
        {
            // Uses the non-short-circuit &, so every IsValid call runs. Only the three U
            // components and the mass count; V, A and the position are never checked. values is
            // always true and doesn't change the result.
            bool values = true;
            return
                values &
                IsValid(_u[0]) &
                IsValid(_u[1]) &
                IsValid(_u[2]) &
                IsValid(_mass);
        }

        /// <summary>
        /// Ritorna la descrizione della posizione del punto
        /// </summary>
        /// <returns></returns>
        public string GetPosition()
        {
            // A Node-type point reports "Node" whatever its vertex index. For other types, index 0
            // gives "Baricentric" and index 3 gives "Node3".
            if (_elementType == ElementTypeEnum.Node) return "Node";

            if (_idVertex == 0) return "Baricentric";
            else return "Node" + _idVertex.ToString();
        }

        public string GetElement()
        {
            // For example, type Node with element key 12 gives "Node (12)".
            return _elementType.ToString() + " (" + _elementKey.ToString() + ")";
        }

        /// <summary>
        /// Ritorna la descrizione dell'elemento
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // With Key 5, a Node-type point with element key 12 gives "Id (5): Node (12)". Any
            // other type adds the vertex label, as in "Id (5): <type> (12) Node3".
            string Message = "Id (" + Key.ToString() + "): ";
            if (_elementType == ElementTypeEnum.Node)
                Message = Message + "Node (" + _elementKey.ToString() + ")";
            else
            {
                Message = Message + _elementType.ToString() + " (" + _elementKey.ToString() + ") ";

                if (_idVertex == 0) Message = Message + "Baricentric";
                else Message = Message + "Node" + _idVertex.ToString();
            }
            return Message;
        }

        /// <summary>
        /// Copia tutto, compresa la massa.
        /// </summary>
        /// <param name="mp"></param>
        public void CopyFrom(ModelPoint mp, bool CopyKey = true, bool CopyUvector = false)
        {
            // Copies scalar and identity data field by field into this instance. V and A are never
            // copied.
            _mass = mp.Mass;
            _elementKey = mp.ElementKey;
            _elementType = mp.ElementType;
            _idVertex = mp.IdVertex;

            _parentElementKey = mp.ParentElementKey;
            _parentElementType = mp.ParentElementType;
            this._description = mp.Description;
            this._point = mp.Point;
            // With CopyKey false, this point keeps its own Key, so a copy can be filled in without
            // taking on the source's identity.
            if (CopyKey) Key = mp.Key;
            // Copies element by element into this point's own array, so the two points never share
            // a U array. With CopyUvector false, the current displacements are kept.
            if (CopyUvector) for (int i = 0; i < 3; i++) _u[i] = mp.U[i];

        }


    }
}
