/*
 * Defines the base for model elements: visibility, selection, layer, grouping, master/slave
 * linkage and a local reference system, exposed with property-grid and persistence attributes.
 * Setters of the geometry flags raise change events, and a static SuspendEvents flag, shared by
 * every element, mutes most of them, including while a clone is built for the model-modified
 * event. Most geometric and key-list members are virtual and return null, zero, false or -1 here;
 * the concrete helpers resolve those keys through the model singleton's collections. IConvertible
 * lets conversions succeed only toward object-like types, which GetAs relies on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UtilityLibrary.Tipi;
using XNALibrary.UIDeviceControl;
using EventLoggerAndDebug;
using ModelLibrary;
using NameAttribute = TeltaZo.NameAttribute;
using SerializeAttribute = TeltaZo.SerializeAttribute;
using Vector3 = Microsoft.Xna.Framework.Vector3;

namespace Objects
{
    [Serializable]
    public class Element : BaseObject, IConvertible
    {
        #region Eventi

        /// <summary>
        /// Se true l'oggetto non genera eventi alla modifica delle proprie proprietà
        /// </summary>
        public static bool SuspendEvents = false;

        public event IsModelModifiedEventHandler IsModelModifiedEvent;
        public delegate void IsModelModifiedEventHandler(object sender, IsModelModifiedEventArgs e);
        /// <summary>
        /// The flag is raised around the clone so that copying properties onto the clone fires no
        /// nested events; the clone, not this, is passed as sender. The first four characters of
        /// propertyName are dropped, so the name must be at least four characters long and the rest
        /// must name a public property.
        /// </summary>
        protected virtual void OnChangedIsModelModified(string propertyName)
        {
            if (SuspendEvents)
                return;

            if (IsModelModifiedEvent != null)
            {
                SuspendEvents = true;
                var dummy = this.Clone();
                SuspendEvents = false;

                var displayName = GetDisplayNameAttribute(propertyName.Remove(0, 4));
                IsModelModifiedEvent(dummy, new IsModelModifiedEventArgs() { ActionOnModel = ActionOnModelEnum.Edit, DisplayName = displayName });

            }
        }
        /// <summary>
        /// Looks the property up on the runtime type, inherited attributes included; without a
        /// DisplayNameAttribute the bare property name is returned. A name with no matching public
        /// property leaves prop null, and the next line then throws.
        /// </summary>
        private string GetDisplayNameAttribute(string PropertyName)
        {
            var prop = GetType().GetProperty(PropertyName);
            var att = prop.GetCustomAttributes(typeof(DisplayNameAttribute), true).FirstOrDefault() as DisplayNameAttribute;
            if (att == null)
                return PropertyName;
            return att.DisplayName;
        }

        public event IsGeometryModifiedEventHandler IsGeometryModifiedEvent;
        public delegate void IsGeometryModifiedEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Fires only while the flag is true, so clearing IsGeometryModified notifies nobody; the
        /// event args are null.
        /// </summary>
        protected virtual void OnChangedIsGeometryModified()
        {
            if (SuspendEvents)
                return;

            if (IsGeometryModifiedEvent != null && _isGeometryModified)
                IsGeometryModifiedEvent(this, null);
        }

        public event IsGeometryCustomizedEventHandler IsGeometryCustomizedEvent;
        public delegate void IsGeometryCustomizedEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Unlike the geometry-modified event, this one fires for either value of the flag.
        /// </summary>
        protected virtual void OnChangedIsGeometryCustomized()
        {
            if (SuspendEvents)
                return;

            if (IsGeometryCustomizedEvent != null)
                IsGeometryCustomizedEvent(this, null);
        }

        /// <summary>
        /// Redraw requests are dropped while events are suspended, so bulk edits under
        /// SuspendEvents do not repaint.
        /// </summary>
        public override void OnRedraw()
        {
            if (SuspendEvents)
                return;

            base.OnRedraw();
        }

        public class IsModelPointEventArgs : EventArgs
        {
            public int IdVertex { get; set; }

            public IsModelPointEventArgs(int idVertex)
            {
                IdVertex = idVertex;
            }
        }

        public event IsModelPointEventHandler IsModelPointEvent;
        public delegate void IsModelPointEventHandler(object sender, IsModelPointEventArgs e);
        /// <summary>
        /// Not gated by SuspendEvents, so it fires even during suspended edits; the vertex id
        /// defaults to 0.
        /// </summary>
        protected virtual void OnChangedIsModelPoint(int IdVertex = 0)
        {
            if (IsModelPointEvent != null)
            {
                IsModelPointEventArgs e = new IsModelPointEventArgs(IdVertex);
                IsModelPointEvent(this, e);
            }
        }
        #endregion

        #region "attributi,proprietà"
        /// <summary>
        /// Elements start visible, with layer key 0.
        /// </summary>
        private bool _visible = true;
        private bool _selected;
        private int _layerKey = 0;
        private int _keyGroupObjects=0;

        // variabili di stato per la modifica del modello
        private bool _isGeometryModified;
        /// <summary>
        /// Model-modification state; only IsPropertyModified among these flags carries SavedToDb
        /// and Serialize attributes.
        /// </summary>
        private bool _isPropertyModified;
        private bool _isGeometryCustomized;
        private bool _isPropertyCustomized;

        //MASTER ELEMENT
        private int _MasterElementKey = 0;
        /// <summary>
        /// None means the element takes part in no master/slave link; IsMaster and IsSlave both
        /// return false then.
        /// </summary>
        private ElementTypeEnum _MasterElementType = ElementTypeEnum.None;

        //REFERENCE SYSTEM
        private ReferenceSystem _referenceSystem = new ReferenceSystem();
        #endregion

        

        /// <summary>
        /// GetGroupKey returns this value.
        /// </summary>
        [Browsable(false)]
        [Name("KeyGroupObjects")]
        public int KeyGroupObjects { get; set; }

        [Browsable(false)]
        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }
        //MASTER ELEMENT
        [Browsable(false)]
        [SavedToDb("Element")]
        [Serialize(RealName = "MasterElementKey")]
        public int MasterElementKey
        {
            get { return _MasterElementKey; }
            set { _MasterElementKey = value; }
        }
        [Browsable(false)]
        [SavedToDb("Element")]
        [Serialize(RealName = "MasterElementType")]
        public ElementTypeEnum MasterElementType
        {
            get { return _MasterElementType; }
            set { _MasterElementType = value; }
        }

        /// <summary>
        /// Read-only grid text built from the two master fields: with type None it is just "None",
        /// otherwise the type followed by " : " and the key, for example a key of 12 ends in " :
        /// 12".
        /// </summary>
        [Category("Parent"), DisplayName("MasterElement"), Description("Element which is rigidly connected by this element"),
        ReadOnly(true), Browsable(true), StyleAttribute(0, ElementTypeEnum.ElementFromTextbox)]
        public string MasterElement
        {
            get
            {
                if (_MasterElementType == ElementTypeEnum.None)
                    return _MasterElementType.ToString();

                return _MasterElementType.ToString() + " : " + _MasterElementKey.ToString();
            }
        }

        [Category("Common"), DisplayName("Layer"), Description("Layer"), Browsable(false)]
        [SavedToDb("Element")]
        [Serialize(RealName = "LayerKey")]
        public int LayerKey
        {
            get { return _layerKey; }
            set { _layerKey = value; }
        }

        [Browsable(false)]
        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; }
        }

        [Browsable(false)]
        [Serialize()]
        public ReferenceSystem ReferenceSystem
        {
            get { return _referenceSystem; }
            set { _referenceSystem = value; }
        }

        /// <summary>
        /// The three axes and the origin read and write straight through the current
        /// ReferenceSystem, so assigning a new ReferenceSystem changes what all four return.
        /// </summary>
        [Category("ReferenceSystem"), DisplayName("e1"), Description("Unit vector e1 of the local reference system"),
            Browsable(true), ReadOnly(true)]
        [SavedToDb("Element")]
        [Name("ReferenceSystemE1")]
        public Microsoft.Xna.Framework.Vector3 ReferenceSystemE1
        {
            get { return _referenceSystem.e1; }
            set { _referenceSystem.e1 = value; }
        }

        [Category("ReferenceSystem"), DisplayName("e2"), Description("Unit vector e2 of the local reference system"),
            Browsable(true), ReadOnly(true)]
        [SavedToDb("Element")]
        [Name("ReferenceSystemE2")]
        public Microsoft.Xna.Framework.Vector3 ReferenceSystemE2
        {
            get { return _referenceSystem.e2; }
            set { _referenceSystem.e2 = value; }
        }

        [Category("ReferenceSystem"), DisplayName("e3"), Description("Unit vector e3 of the local reference system"),
            Browsable(true), ReadOnly(true)]
        [SavedToDb("Element")]
        [Name("ReferenceSystemE3")]
        public Microsoft.Xna.Framework.Vector3 ReferenceSystemE3
        {
            get { return _referenceSystem.e3; }
            set { _referenceSystem.e3 = value; }
        }

        [Category("ReferenceSystem"), DisplayName("Origin"), Description("Origin of the local reference system"),
            Browsable(true), ReadOnly(true)]
        [SavedToDb("Element")]
        [Name("ReferenceSystemOrigin")]
        public Microsoft.Xna.Framework.Vector3 ReferenceSystemOrigin
        {
            get { return _referenceSystem.Origin; }
            set { _referenceSystem.Origin = value; }
        }

        // Gestione delle modifiche agli oggetti
        [Category("Advanced"), DisplayName("Update mesh"), Description("If it is checked performs the discretization of this object"),
            ReadOnly(false), Browsable(true)]
        [Name("IsGeometryModified")]
        public bool IsGeometryModified
        {
            get { return _isGeometryModified; }
            set
            {
                _isGeometryModified = value;
                OnChangedIsGeometryModified();
            }
        }

        [Category("Advanced"), DisplayName("IsPropertyModified"), Description("If it is checked then this object is property modified"),
            Browsable(false)]
        [SavedToDb("Element")]
        [Serialize(RealName = "IsPropertyModified")]
        public bool IsPropertyModified
        {
            get { return _isPropertyModified; }
            set
            {
                _isPropertyModified = value;
        }
        }

        [Category("Advanced"), DisplayName("Active custom mesh"), Description("If it is checked you can customize discretization parameters"),
            ReadOnly(false), Browsable(true)]
        [Name("IsGeometryCustomized")]
        public bool IsGeometryCustomized
        {
            get { return _isGeometryCustomized; }
            set
            {
                _isGeometryCustomized = value;
                OnChangedIsGeometryCustomized();
                RefreshAttributeProperty(true);
            }
        }

        [Category("Advanced"), DisplayName("IsPropertyCustomized"), Description("If is checked then this object is property customized"),
            Browsable(false)]
        [Name("IsPropertyCustomized")]
        public bool IsPropertyCustomized
        {
            get { return _isPropertyCustomized; }
            set
            {
                _isPropertyCustomized = value;
            }
        }

        #region "Metodi"

        /// <summary>
        /// Elementi computazionali in cui l'oggetto è scomposto
        /// </summary>
        public IEnumerable<ComputationalElement> Children
        {
            // Every key getter returns null in this base class; a null list is treated as empty.
            get
            {
                Collections collections = Model.GetIstance().Collections;
                foreach (int key in GetQuadKeysList() ?? new List<int>()) yield return collections.Quads[key];
                foreach (int key in GetVertexKeysList() ?? new List<int>()) yield return collections.Vertices[key];
                foreach (int key in GetTrussKeysList() ?? new List<int>()) yield return collections.Truss[key];
                foreach (int key in GetFiberKeysList() ?? new List<int>()) yield return collections.Fibers[key];
                foreach (int key in GetSolidKeysList() ?? new List<int>()) yield return collections.Solids[key];
                foreach (int key in GetFrameKeysList() ?? new List<int>()) yield return collections.Frames[key];
                foreach (int key in GetRestraintKeysList() ?? new List<int>()) yield return collections.Restraints[key];
                foreach (int key in GetSlabKeysList() ?? new List<int>()) yield return collections.Slabs[key];
            }
        }

        #region IConvertible

        /// <summary>
        /// Every IConvertible conversion to a primitive type throws; only object-typed conversion
        /// returns the element itself.
        /// </summary>
        public override TypeCode GetTypeCode()
        {
            return TypeCode.Object;
        }

        public override bool ToBoolean(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public override byte ToByte(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public override char ToChar(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public override sbyte ToSByte(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public override short ToInt16(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public override int ToInt32(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public override long ToInt64(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public override ushort ToUInt16(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public override uint ToUInt32(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public override ulong ToUInt64(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public override float ToSingle(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public override double ToDouble(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public override decimal ToDecimal(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public override DateTime ToDateTime(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        /// <summary>
        /// Because this throws, converting an element to string through IConvertible fails, while
        /// plain ToString() below still works.
        /// </summary>
        public override string ToString(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        /// <summary>
        /// Produces the element type followed by its name in parentheses, with no space between
        /// them.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}({1})", TypeElem, Name);
        }

        /// <summary>
        /// An Object type code returns the element unchanged; every other listed code calls a
        /// throwing method. For example, ChangeType to int maps to Int32, ToInt32 throws
        /// InvalidCastException; codes outside the switch, such as DBNull, throw with the target
        /// type's name.
        /// </summary>
        public override object ToType(Type conversionType, IFormatProvider provider)
        {
            switch (Type.GetTypeCode(conversionType))
            {
                case TypeCode.Boolean: return ToBoolean(null);
                case TypeCode.Byte: return ToByte(null);
                case TypeCode.Char: return ToChar(null);
                case TypeCode.DateTime: return ToDateTime(null);
                case TypeCode.Decimal: return ToDecimal(null);
                case TypeCode.Double: return ToDouble(null);
                case TypeCode.Int16: return ToInt16(null);
                case TypeCode.Int32: return ToInt32(null);
                case TypeCode.Int64: return ToInt64(null);
                case TypeCode.Object: return this;
                case TypeCode.SByte: return ToSByte(null);
                case TypeCode.Single: return ToSingle(null);
                case TypeCode.String: return ToString(provider);
                case TypeCode.UInt16: return ToUInt16(null);
                case TypeCode.UInt32: return ToUInt32(null);
                case TypeCode.UInt64: return ToUInt64(null);
                default: throw new InvalidCastException(string.Format("Conversion to {0} is not supported.", conversionType.Name));
            }
        }

        /// <summary>
        /// restituisce this convertito in T
        /// </summary>
        public T GetAs<T>()
        {
            // For a class or interface T the type code is Object, so the element comes back as is
            // and the cast succeeds only when it already is a T, for example GetAs<Node>() on a
            // node. Primitive and string targets end in InvalidCastException.
            return (T)Convert.ChangeType(this, typeof(T));
        }
        #endregion

        /// <summary>
        /// chiede all' elemento se è visibile
        /// </summary>
        public virtual bool IsVisible(ViewDirectionEnum ViewDir, ViewTypeEnum ViewType)
        {
            return false;
        }
        /// <summary>
        /// Returns false when there is no current camera; otherwise the camera's view direction and
        /// the drawer's view type go to the virtual overload.
        /// </summary>
        public bool IsVisible()
        {
            var spv = Camera.current; if (object.ReferenceEquals(spv, null)) return false;
            ViewDirectionEnum ViewDir = spv.ViewDirection;
            ViewTypeEnum ViewType = ModelManagement.ModelDrawer.ViewType;

            return IsVisible(ViewDir, ViewType);
        }
        public virtual void Draw(Microsoft.Xna.Framework.Graphics.GraphicsDevice device, Camera Camera, Microsoft.Xna.Framework.Color Colore, float Alpha)
        { }
        public virtual void DrawDisplacements(Microsoft.Xna.Framework.Graphics.GraphicsDevice device, Camera Camera,
            ResponseTypeEnum response, Microsoft.Xna.Framework.Color Colore, float Alpha, float Thickness = 0)
        { }
        public virtual void DrawReferenceSystem()
        { }
        public virtual int ComputeInterfaceAfference(Model model, Interface I, Node myNode1, Node myNode2, int gdl, int i)
        { return 0; }
        public virtual bool CheckFindElementSelectableByName(Collections collections, string[] nameSplitted)
        { return false; }
        public virtual bool IsRayIntersect(Microsoft.Xna.Framework.Ray ray, out float? Distance)
        {
            Distance = default(float?);
            return false;
        }
        public virtual bool AddInCollection(bool WarningMessage = true)
        { return false; }
        /// <summary>
        /// The base height is 0.
        /// </summary>
        public virtual float GetTopHeightVault()
        {
            return 0;   //indica la maggiore delle quota x formati slab
        }

        /// <summary>
        /// By default the top load height equals the bottom one.
        /// </summary>
        public virtual float GetTopHeightVaultLoad()
        {
            return GetBotHeightVaultLoad();
        }

        /// <summary>
        /// The lowest Z among the element's nodes found in the model. At least one node must
        /// resolve, since Min throws InvalidOperationException on an empty sequence.
        /// </summary>
        public virtual float GetBotHeightVaultLoad()
        {
            return (from n in getNodes() select n.Z).Min();
        }

        /// <summary>
        /// Ritorna la lista delle chiavi dei nodi associati all'oggetto
        /// </summary>
        public virtual int[] GetNodeKeysList()
        {
            return null;
        }

        public virtual float [] GetThickness() { return null; }
        public int GetGroupKey()
        {
            return KeyGroupObjects;
        }
        /// <summary>
        /// Same parts as ToString(), but with a space before the parenthesis.
        /// </summary>
        public object GetName()
        {
            return String.Format("{0} ({1})", TypeElem.ToString(), Name);
        }
        public virtual int[] GetGroupObjectsKeysList()
        {
            return null;
        }
        public virtual void DeleteGroupObjectsKeysList()
        { }
        
        /// <summary>
        /// Ritorna la lista delle chiavi dei nodi associati all'oggetto
        /// </summary>
        public virtual int[] GetNodeCKeysList()
        {
            return null;
        }

        /// <summary>
        /// Stops at the first non-empty list. Unlike HasChildren, fibers and slabs are not checked,
        /// and geometry line restraints are.
        /// </summary>
        public virtual bool HasComputationalElement()
        {
            if (GetQuadKeysList() != null && GetQuadKeysList().Count > 0) return true;
            if (GetVertexKeysList() != null && GetVertexKeysList().Count > 0) return true;
            if (GetSolidKeysList() != null && GetSolidKeysList().Count > 0) return true;
            if (GetRestraintKeysList() != null && GetRestraintKeysList().Count > 0) return true;
            if (GetTrussKeysList() != null && GetTrussKeysList().Count > 0) return true;
            if (GetFrameKeysList() != null && GetFrameKeysList().Count > 0) return true;
            if (GetGeometryLineRestraintKeysList() != null && GetGeometryLineRestraintKeysList().Count > 0) return true;
            return false;
        }

        /// <summary>
        /// Ritorna la lista delle chiavi degli elementi Restraint superficiali associati all'oggetto
        /// </summary>
        public virtual List<int> GetSurfaceRestraintKeysList()
        { return null; }

        /// <summary>
        /// Ritorna la lista delle chiavi degli elementi plani associati all'oggetto
        /// </summary>
        public virtual List<int> GetQuadKeysList()
        { return null; }

        public virtual List<int> GetNodeBCKeysList()
        { return null; }
        /// <summary>
        /// Ritorna la lista delle chiavi delle fibre associate all'oggetto
        /// </summary>
        public virtual List<int> GetFiberKeysList()
        { return null; }
        public virtual List<int> GetSolidKeysList()
        { return null; }

        public virtual List<int> GetVertexKeysList()
        { return null; }
        public virtual List<int> GetRestraintKeysList()
        { return null; }

        public virtual List<int> GetGeometryLineRestraintKeysList()
        { return null; }
        public virtual List<int> GetTrussKeysList()
        { return null; }
        /// <summary>
        /// Not virtual, so calls through an Element reference always get null whatever the runtime
        /// type.
        /// </summary>
        public List<int> GetWallKeysList()
        { return null; }
        public virtual List<int> GetFrameKeysList()
        { return null; }
        public virtual List<int> GetSlabKeysList()
        { return null; }
        public virtual List<int> GetPlateKeysList()
        { return null; }
        public virtual List<int> GetLinkKeysList()
        { return null; }
        public virtual List<int> GetJointKeysList()
        { return null; }

        public virtual List<int> GetGeometryPanelKeysList()
        { return null; }

        public virtual void AssignInterfaceAfference(int InterfaceKey, int Edge)
        { }
        public virtual void AssignInterfaceMFAfference(int InterfaceKey, int Edge)
        { }

        /// <summary>
        /// Individua il lato dell'elemento assegnato.
        /// </summary>
        public virtual int FindEdge(int[] NKeys, List<Vector3> NodeList)
        {
            return -1;
        }
        /// <summary>
        /// Individua il lato dell'elemento assegnato.
        /// </summary>
        public virtual int FindEdge(int[] NKeys)
        {
            return -1;
        }

        /// <summary>
        /// Inizializza le proprietà degli oggetti
        /// </summary>
        /// <param name="ShowAlert">messaggio di alert sulle incongruenze riscontrate durante l' inizializzazione dell' oggetto</param>
        /// <param name="SolverCall">messaggio di alert sulle incongruenze riscontrate durante l' inizializzazione dell' oggetto nel processo di solutionProcessor</param>
        public virtual bool Init(bool ShowAlert = true, bool SolverCall = false)
        { return false; }
        /// <summary>
        /// restituisce il nodo iesimo (a partire da 1)
        /// </summary>
        public Node GetNode(Collections collections, int i)
        {
            return GetNodeKeysList().Length >= i && i > 0 ? 
                (collections.Nodes.Get(GetNodeKeysList()[i - 1]).GetAs<Node>()): null;
        }
        /// <summary>
        /// Ritorna i nodi del modello corrispondenti alle chiavi indicate
        /// </summary>
        /// <param name="nodeKeys">se null si usano le chiavi dei nodi dell'oggetto</param>
        public List<Node> getNodes (int[] nodeKeys = null)
        { 
            var model = Model.GetIstance();
            if (nodeKeys == null) nodeKeys = GetNodeKeysList();
            var nodes = new List<Node>();
            foreach (int key in nodeKeys)
                if (model.Collections.Nodes.ContainsKey(key) && model.Collections.Nodes[key] != null)
                    nodes.Add(model.Collections.Nodes[key]);
            return nodes; 
        }
        /// <summary>
        /// Unlike getNodes, no key is skipped: the array has one point per node key, in key order.
        /// </summary>
        public Vector3[] GetArrayNodePoint(Collections collections)
        {
            Vector3[] res = new Vector3[GetNodeKeysList().Length];
            int i = 0; foreach (int key in GetNodeKeysList()) res[i++] = collections.Nodes.Get(key).GetAs<Node>().Point;
            return res;
        }
        public Vector3[] GetArrayNodePoint()
        {
            return GetArrayNodePoint(Model.GetIstance().Collections);
        }
        /// <summary>
        /// determina il baricentro dei nodi che supportano l' oggetto
        /// </summary>
        public override Vector3 GetG()
        {
            var g = new Vector3();
            var keys = GetNodeKeysList();var nn = keys.Length;
            foreach (int key in keys) g += Model.GetIstance().Collections.Nodes.Get(key).Point;
            if (nn > 1)   g /= nn;
            return g;
        }

        /// <summary>
        /// Pointing the master fields at the element's own type and key makes IsMaster true and
        /// IsSlave false.
        /// </summary>
        public void SetAsMasterElement()
        {
            this.MasterElementType = TypeElem;
            this.MasterElementKey = this.Key;
        }

        public void SetAsSlaveElement (int masterElementKey, ElementTypeEnum masterElementType)
        {
            this.MasterElementType = masterElementType;
            this.MasterElementKey = masterElementKey;
        }

        /// <summary>
        /// True only when the master fields point back at this element's own type and key.
        /// </summary>
        public bool IsMaster()
        {
            if (MasterElementType == ElementTypeEnum.None)
                return false;

            if (MasterElementType == this.TypeElem && MasterElementKey == Key)
                return true;

            return false;
        }

        /// <summary>
        /// With a master set, exactly one of IsMaster and IsSlave is true: a master type equal to
        /// TypeElem but a different key still counts as a slave.
        /// </summary>
        public bool IsSlave()
        {
            if (MasterElementType == ElementTypeEnum.None)
                return false;

            if (MasterElementType == this.TypeElem && MasterElementKey == Key)
                return false;

            return true;
        }

        /// <summary>
        /// Gravity is -Z; local axes come from the reference system, global ones are unit axes. The
        /// result is normalized, so User (3,0,4) becomes (0.6,0,0.8). A zero user vector, or an
        /// enum value not in the switch, leaves Vector3.Zero, which XNA's Normalize turns into NaN
        /// components.
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 GetLoadDirection(ElementLoadDirectionEnum LoadDirEnum, float UserDirX = 0, float UserDirY = 0, float UserDirZ = 0)
        {
            Microsoft.Xna.Framework.Vector3 loadDir = Microsoft.Xna.Framework.Vector3.Zero;

            switch (LoadDirEnum)
            {
                case ElementLoadDirectionEnum.Gravity:
                    loadDir = -Microsoft.Xna.Framework.Vector3.UnitZ;
                    break;
                case ElementLoadDirectionEnum.LocalX:
                    loadDir = _referenceSystem.e1;
                    break;
                case ElementLoadDirectionEnum.LocalY:
                    loadDir = _referenceSystem.e2;
                    break;
                case ElementLoadDirectionEnum.LocalZ:
                    loadDir = _referenceSystem.e3;
                    break;
                case ElementLoadDirectionEnum.GlobalX:
                    loadDir = Microsoft.Xna.Framework.Vector3.UnitX;
                    break;
                case ElementLoadDirectionEnum.GlobalY:
                    loadDir = Microsoft.Xna.Framework.Vector3.UnitY;
                    break;
                case ElementLoadDirectionEnum.GlobalZ:
                    loadDir = Microsoft.Xna.Framework.Vector3.UnitZ;
                    break;
                case ElementLoadDirectionEnum.User:
                    loadDir = new Microsoft.Xna.Framework.Vector3(UserDirX, UserDirY, UserDirZ);
                    break;
            }

            loadDir.Normalize();

            return loadDir;
        }

        /// <summary>
        /// Raises the customized event without changing the flag, so subscribers can be re-notified
        /// of the current state.
        /// </summary>
        public void InvokeGeometryCustomized()
        {
            if (SuspendEvents)
                return;

            OnChangedIsGeometryCustomized();
        }
        /// <summary>
        /// Definizione del tipo restituito dal metodo Clone
        /// </summary>
        public T Clone<T>() where T : Element
        {
            T newElement = default(T);
            try
            {
                newElement = CopyFrom(this, null) as T;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, DebugLevel.Errors);
            }
            return newElement;
        }
        
        /// <summary>
        /// Every list is checked, with no early exit; slabs and geometry line restraints count but
        /// fibers do not.
        /// </summary>
        public bool HasChildren()
        {
            bool res = false;
            if (GetQuadKeysList() != null) { res |= GetQuadKeysList().Count > 0; }
            if (GetVertexKeysList() != null) { res |= GetVertexKeysList().Count > 0; }
            if (GetRestraintKeysList() != null) { res |= GetRestraintKeysList().Count > 0; }
            if (GetGeometryLineRestraintKeysList() != null) { res |= GetGeometryLineRestraintKeysList().Count > 0; }
            if (GetTrussKeysList() != null) { res |= GetTrussKeysList().Count > 0; }
            if (GetSolidKeysList() != null) { res |= GetSolidKeysList().Count > 0; }
            if (GetFrameKeysList() != null) { res |= GetFrameKeysList().Count > 0; }
            if (GetSlabKeysList() != null) { res |= GetSlabKeysList().Count > 0; }
            return res;
        }

        public virtual List<int>[] GetInterfaces()
        { return null; }

        /// <summary>
        /// restituisce la MaterialKey soltanto se l' oggetto ha materiale assegnabile altrimenti 0
        /// </summary>
        public virtual int GetMaterialKey()
        {
            return 0;
        }

        public virtual int GetParentKey()
        { return 0; }

        public virtual ElementTypeEnum GetParentTypeElement()
        { return ElementTypeEnum.None; }

        public virtual int GetSectionTemplateKey()
        { return 0; }
        #endregion

    }

    /// <summary>
    /// OnChangedIsModelModified fills it with Edit and the changed property's display name.
    /// </summary>
    public class IsModelModifiedEventArgs : EventArgs
    {
        public ActionOnModelEnum ActionOnModel { get; set; }
        public string DisplayName { get; set; }
    }
}
