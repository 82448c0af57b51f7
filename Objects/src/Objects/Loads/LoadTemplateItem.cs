/*
 * Describes one load in a load template: its value, position, footprint, direction code,
 * simultaneity coefficients, and links to a load condition, use destination and owning template.
 * Most properties are tagged for database storage and serialization. Two methods turn the stored
 * direction code into a unit vector. Dir uses an element's local axes, while DirVehicleLoad uses a
 * curve radius and a normal for moving vehicles. LoadCondition is looked up live from the model
 * singleton, and Clone makes a deep copy by binary serialization.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using ModelLibrary;
using UtilityLibrary.Tipi;
using UtilityLibrary;
using EventLoggerAndDebug;
using TeltaZo;
using Microsoft.Xna.Framework;

namespace Objects.Loads
{
    /// <summary>
    /// The Serializable attribute is what lets Clone's BinaryFormatter round trip work, and every
    /// object this item references must also be serializable.
    /// </summary>
    [Serializable]
    public class LoadTemplateItem: ICloneable
    {
        private int _key;
        private string _name;
        private string _description;
        //coefficienti del carico (presenza contemporanea)
        private float _psi0;
        private float _psi1;
        private float _psi2;

        //riferimenti
        private int _idLoadCondition;
        private int _idUseDestination;
        private int _idLoadTemplate;
        private float _loadValue;
        /// <summary>
        /// _x backs both LoadAbscissa and X, so writing either property changes the other.
        /// </summary>
        private float _x;
        private float _y;
        private float _w;
        private float _l;
        private bool _isLoadAbscissaNormalized;      
        private int _idLoadDirection;
        private float _dirX;
        private float _dirY;
        private float _dirZ;
        private TypeLoadEnum _idTypeLoad;
        private int _chiave;  // se facente parte di un carico distribuito a triangolo contiene 0 o 1, se uniforme 0
        private bool _isProjected;

        #region Proprieta'
        [SavedToDb(DbTable.LoadTemplateItem)]
        [IndexDb(true)]
        [Serialize]
        public int Key
        {
            get { return _key; }
            set { _key = value; }
        }
        [SavedToDb(DbTable.LoadTemplateItem)]
        [IndexDb(true)]
        [Serialize]
        public int IdLoadTemplate
        {
            get { return _idLoadTemplate; }
            set { _idLoadTemplate = value; }
        }

        /// <summary>
        /// Chiave is indexed together with Key and IdLoadTemplate.
        /// </summary>
        [SavedToDb(DbTable.LoadTemplateItem)]
        [IndexDb(true)]
        [Serialize]
        public int Chiave
        {
            get { return _chiave; }
            set { _chiave = value; }
        }

        /// <summary>
        /// This property shares storage with X. Only this one carries SavedToDb, so the stored
        /// value is whatever X was last set to.
        /// </summary>
        [SavedToDb(DbTable.LoadTemplateItem)]
        [Serialize]
        public float LoadAbscissa
        {
            get { return _x; }
            set { _x = value; }
        }
        /// <summary>
        /// Vuol dire che ascissa è in realtà tra 0 e 1
        /// </summary>
        [SavedToDb(DbTable.LoadTemplateItem)]
        [Serialize]
        public bool IsLoadAbscissaNormalized
        {
            get { return _isLoadAbscissaNormalized; }
            set { _isLoadAbscissaNormalized = value; }
        }

        /// <summary>
        /// X has no SavedToDb attribute. It is serialized, and it is the name GetVehicleDimension
        /// and ToString read.
        /// </summary>
        [Serialize]
        public float X
        {
            get { return _x; }
            set { _x = value; }
        }
        [SavedToDb(DbTable.LoadTemplateItem)]
        [Serialize]
        public float Y
        {
            get { return _y; }
            set { _y = value; }
        }
        [SavedToDb(DbTable.LoadTemplateItem)]
        [Serialize]
        public float Width
        {
            get { return _w; }
            set { _w = value; }
        }
        [SavedToDb(DbTable.LoadTemplateItem)]
        [Serialize]
        public float Length
        {
            get { return _l; }
            set { _l = value; }
        }
        [SavedToDb(DbTable.LoadTemplateItem)]
        [Serialize]
        public float DirX
        {
            get { return _dirX; }
            set { _dirX = value; }
        }
        [SavedToDb(DbTable.LoadTemplateItem)]
        [Serialize]
        public float DirY
        {
            get { return _dirY; }
            set { _dirY = value; }
        }
        [SavedToDb(DbTable.LoadTemplateItem)]
        [Serialize]
        public float DirZ
        {
            get { return _dirZ; }
            set { _dirZ = value; }
        }
        [SavedToDb(DbTable.LoadTemplateItem)]
        [Serialize]
        public TypeLoadEnum IdTypeLoad
        {
            get { return _idTypeLoad; }
            set {
                _idTypeLoad = value; 
            }
        }
        [SavedToDb(DbTable.LoadTemplateItem)]
        [Serialize]
        public int IdLoadDirection
        {
            get { return _idLoadDirection; }
            set { _idLoadDirection = value; }
        }

        /// <summary>
        /// A typed view of _idLoadDirection that is not persisted itself. The setter stores the
        /// enum's underlying integer through Convert.ToInt32.
        /// </summary>
        public ElementLoadDirectionEnum LoadDirection
        {
            get { return (ElementLoadDirectionEnum)_idLoadDirection; }
            set { _idLoadDirection = Convert.ToInt32(value); }
        }
        [SavedToDb(DbTable.LoadTemplateItem)]
        [Serialize]
        public int IdLoadCondition
        {
            get { return _idLoadCondition; }
            set { _idLoadCondition = value; }
        }
        /// <summary>
        /// Nothing is cached. Each read looks up IdLoadCondition in the current model's
        /// LoadConditions collection and yields null when the key is absent.
        /// </summary>
        public LoadCondition LoadCondition
        {
            get {return ((Model.GetIstance().Collections.LoadConditions.ContainsKey(IdLoadCondition))? Model.GetIstance().Collections.LoadConditions[IdLoadCondition]: null); }
        }
        [SavedToDb(DbTable.LoadTemplateItem)]
        [Serialize]
        public float LoadValue
        {
            get { return _loadValue; }
            set { _loadValue = value; }
        }
        [SavedToDb(DbTable.LoadTemplateItem)]
        [Serialize]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        [SavedToDb(DbTable.LoadTemplateItem)]
        [Serialize]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        [SavedToDb(DbTable.LoadTemplateItem)]
        [Serialize]
        public int IdUseDestination
        {
            get { return _idUseDestination; }
            set { _idUseDestination = value; }
        }
        /// <summary>
        /// A typed view of _idUseDestination, converted to and from the enum's integer.
        /// </summary>
        public DestinazioneUsoEnum UseDestination
        {
            get { return (DestinazioneUsoEnum)_idUseDestination; }
            set { _idUseDestination = Convert.ToInt32(value); }
        }
        [SavedToDb(DbTable.LoadTemplateItem)]
        [Serialize]
        public float Psi0
        {
            get { return _psi0; }
            set { _psi0 = value; }
        }
        [SavedToDb(DbTable.LoadTemplateItem)]
        [Serialize]
        public float Psi1
        {
            get { return _psi1; }
            set { _psi1 = value; }
        }
        [SavedToDb(DbTable.LoadTemplateItem)]
        [Serialize]
        public float Psi2
        {
            get { return _psi2; }
            set { _psi2 = value; }
        }
        [SavedToDb(DbTable.LoadTemplateItem)]
        [DefaultVal(true)]
        [Serialize]
        public bool IsProjected
        {
            get { return _isProjected; }
            set { _isProjected = value; }
        }

        #endregion
        /// <summary>
        /// When no load condition is found, the prefix is empty because String.Format renders a
        /// null argument as an empty string. The direction prints as its enum name.
        /// </summary>
        public override String ToString()
        {
            ElementLoadDirectionEnum dir = (ElementLoadDirectionEnum)IdLoadDirection;
            LoadCondition loadCondition = LoadCondition;
            return String.Format("{0}: Name={1}, Load={2}, Dir={3}, Pos=({4};{5}), Psi0={6}, Psi1={7}, Psi2={8}", loadCondition != null ? loadCondition.Name : null, Name, LoadValue, dir, X, Y, Psi0, Psi1, Psi2);
        }

        /// <summary>
        /// Torna la direzione globale relativa al carico dell'oggetto in questione.
        /// </summary>
        /// <returns></returns>
        public Vector3 Dir(Element el)
        {
            // The vector starts at zero and stays zero for local directions when el is null and
            // for unrecognized codes.
            Vector3 directionLoad = new Vector3();
            switch ((ElementLoadDirectionEnum)IdLoadDirection)
            {
                // The global cases use fixed unit axes, and Gravity points along negative Z.
                case ElementLoadDirectionEnum.Gravity:
                    directionLoad = -Vector3.UnitZ;
                    break;
                case ElementLoadDirectionEnum.GlobalX:
                    directionLoad = Vector3.UnitX;
                    break;
                case ElementLoadDirectionEnum.GlobalY:
                    directionLoad = Vector3.UnitY;
                    break;
                case ElementLoadDirectionEnum.GlobalZ:
                    directionLoad = Vector3.UnitZ;
                    break;
                // The local cases take the element's reference system axes e1, e2 and e3 in that
                // order.
                case ElementLoadDirectionEnum.LocalX:
                    if(el!=null)
                        directionLoad = el.ReferenceSystem.e1;
                    break;
                case ElementLoadDirectionEnum.LocalY:
                    if (el != null)
                        directionLoad = el.ReferenceSystem.e2;
                    break;
                case ElementLoadDirectionEnum.LocalZ:
                    if (el!=null)
                        directionLoad = el.ReferenceSystem.e3;
                    break;
                // User components are copied as given and normalized below. For example, (0, 3, 4)
                // becomes (0, 0.6, 0.8).
                case ElementLoadDirectionEnum.User:
                    directionLoad.X = DirX;
                    directionLoad.Y = DirY;
                    directionLoad.Z = DirZ;
                    break;             
                default:
                    Logger.Log(@"Error in LoadTemplateItem>Dir(Element el): caso non previsto", DebugLevel.Exception);
                    break;
            }
            // Normalizing a zero vector yields NaN components in XNA, so a zero vector (local
            // directions with no element and the unrecognized cases logged above) is returned as is.
            if (directionLoad != Vector3.Zero)
                directionLoad.Normalize();
            return directionLoad;
        }

        /// <summary>
        /// Torna la direzione globale relativa al carico dell'oggetto in questione per l'utilizzo nei veicoli marcianti.
        /// </summary>
        /// <returns></returns>
        public Vector3 DirVehicleLoad(float R, Vector3 normal)
        {
            // Like Dir, the vector starts at zero and is filled by the direction code, but no
            // element is involved here.
            Vector3 directionLoad = new Vector3();
            switch ((ElementLoadDirectionEnum)IdLoadDirection)
            {
                case ElementLoadDirectionEnum.Gravity:
                    directionLoad = -Vector3.UnitZ;
                    break;
                case ElementLoadDirectionEnum.GlobalX:
                    directionLoad = Vector3.UnitX;
                    break;
                case ElementLoadDirectionEnum.GlobalY:
                    directionLoad = Vector3.UnitY;
                    break;
                case ElementLoadDirectionEnum.GlobalZ:
                    directionLoad = Vector3.UnitZ;
                    break;
                // Unlike Dir, LocalZ here is simply global +Z.
                case ElementLoadDirectionEnum.LocalZ:
                    directionLoad = Vector3.UnitZ;
                    break;
                // Cross(normal, UnitZ) is horizontal and perpendicular to the normal. An infinite
                // R, such as a straight path, keeps this direction. A finite R flips it by the
                // sign of R: R = 50 gives −Cross and R = −50 gives +Cross. R = 0 gives a zero
                // vector, because Math.Sign(0) is 0.
                case ElementLoadDirectionEnum.LocalX: //Force in direction Ay(x) - R(x)/(R(x)+A/2)
                    if (float.IsInfinity(R))
                        directionLoad = Vector3.Cross(normal, Vector3.UnitZ);
                    else
                        directionLoad = -1 * Math.Sign(R) * Vector3.Cross(normal, Vector3.UnitZ);
                    break;
                // LocalY is taken as the direction opposite to the supplied normal.
                case ElementLoadDirectionEnum.LocalY:
                    directionLoad = -normal;
                    break;
                case ElementLoadDirectionEnum.User:
                    directionLoad.X = DirX;
                    directionLoad.Y = DirY;
                    directionLoad.Z = DirZ;
                    break;
                default:
                    Logger.Log(@"Error in LoadTemplateItem>Dir(Element el): caso non previsto", DebugLevel.Exception);
                    break;
            }
            // Scales the result to unit length. For example, a User direction of (3, 0, 4) becomes
            // (0.6, 0, 0.8).
            directionLoad.Normalize();
            return directionLoad;
        }
        /// <summary>
        /// Makes a deep copy by serializing to memory and reading back, so nested objects are
        /// duplicated and not shared. The caller must cast the returned object.
        /// </summary>
        public object Clone()
        {
            MemoryStream memStream = new MemoryStream();
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Serialize(memStream, this);
            memStream.Position = 0;
            object tmp = binaryFormatter.Deserialize(memStream);
            memStream.Close();
            return tmp;
        }
    }
}
