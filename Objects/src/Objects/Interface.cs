using System;
using System.Collections.Generic;
using System.ComponentModel;
using ModelLibrary;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using TeltaZo;
using Objects.ElementStates;

namespace Objects
{
    /// <summary>
    /// Entità geometrica che rappresenta un'interfaccia da collegare con l'oggetto Restraint.
    /// </summary>
    [System.Serializable]
    public partial class Interface : ComputationalElement
    {

        #region Campi privati
        /// <summary>
        /// Chiave del materiale
        /// </summary>
        protected int _materialKey;
        /// <summary>
        /// Numero di vincoli interni lungo x (lineari) 
        /// </summary>
        protected Int32 _nrow;
        /// <summary>
        /// Numero di vincoli interni lungo y (lineari) 
        /// </summary>
        protected Int32 _ncol;
        /// <summary>
        /// Numero di elementi discreti presenti tra i bottom e il vincolo ideale passante esattamente tra i due elementi..
        /// </summary>
        protected Int32 _nGroup;
        /// <summary>
        /// Lunghezza dell'interfaccia
        /// </summary>
        protected Double _length;
        /// <summary>
        /// Massima dimensione per la discretizzazione degli elementi beam.. 
        /// </summary>
        protected Double _imax;
        /// <summary>
        /// Numero di vincoli da applicare sull'elemento
        /// </summary>
        protected Int32 _dimAffTot;
        /// <summary>
        /// Lista su cui vengono applicati i vincoli interni trasversali
        /// </summary>
        protected List<Spring> _trasv_1;
        /// <summary>
        /// Lista su cui vengono applicati i vincoli interni trasversali
        /// </summary>
        protected List<Spring> _trasv_2;
        /// <summary>
        /// Lista su cui vengono applicati i vincoli interni longitudinali
        /// </summary>
        protected List<Spring> _slid;
        /// <summary>
        /// Lista su cui vengono applicati i vincoli interni perpendicolari al piano del muro
        /// </summary>
        protected List<Spring> _slidOutPlan;

        /// <summary>
        /// Stato della interfaccia nell'ultimo calcolo analizzato
        /// </summary>
        protected InterfaceState _status;

        #endregion

        /// <summary>
        /// True when e is one of the two elements this interface joins; key and element type must
        /// both match, as in GetOppositeElement.
        /// </summary>
        public bool IsElementConstrained(Element e)
        {
            return (this.ParentElementKey1 == e.Key && this.ParentTypeElement1 == e.TypeElem)
                || (this.ParentElementKey2 == e.Key && this.ParentTypeElement2 == e.TypeElem);
        }

        #region CSI validation parameter
        [SerializeAttribute("Csi",null, true)]
        public double csi;
        [SerializeAttribute("Frot", null, true)]
        public double frot;
        /// <summary>
        /// Returns the element on the other side of this interface from e, and gives its key and
        /// type through the out parameters. If e is parent 1, parent 2 comes back; any other e,
        /// including one that is neither parent, gets parent 1.
        /// </summary>
        internal ComputationalElement GetOppositeElement(ComputationalElement e, out int OtherKey, out ElementTypeEnum OtherType)
        {
            // The first parent is matched only when both key and element type agree with e, since
            // keys alone can repeat across element types.
            if (this.ParentElementKey1 == e.Key && this.ParentTypeElement1 == e.TypeElem)
            {
                OtherKey = this.ParentElementKey2;
                OtherType = this.ParentTypeElement2;
                // Elements inside a partition are looked up in that partition's own collections;
                // otherwise the lookup uses the global model. The two sources must not be mixed,
                // or a key could resolve to an element from the wrong set.
                if(e.partition==null)
                {
                    // The "as" cast yields null when the element found is not a
                    // ComputationalElement, so callers must handle a null result.
                    ComputationalElement ctest = Model.GetIstance().Collections.TryGetElement(this.ParentElementKey2, this.ParentTypeElement2) as ComputationalElement;
                    return ctest;
                }
                else
                {
                    ComputationalElement ctest = e.partition.collections.TryGetElement(this.ParentElementKey2, this.ParentTypeElement2) as ComputationalElement;
                    return ctest;
                }              
            }
            // Fallback branch: the out values are always assigned before returning, as C#
            // requires, even when e does not match parent 1.
            OtherKey = this.ParentElementKey1;
            OtherType = this.ParentTypeElement1;
            // Same partition rule as above, here applied to parent 1.
            if (e.partition == null)
            {
                ComputationalElement ctest = Model.GetIstance().Collections.TryGetElement(this.ParentElementKey1, this.ParentTypeElement1) as ComputationalElement;
                return ctest;
            }
            else
            {
                ComputationalElement ctest = e.partition.collections.TryGetElement(this.ParentElementKey1, this.ParentTypeElement1) as ComputationalElement;
                return ctest;
            }
            
        }
        #endregion

        #region Implementa BaseObject

        /// <summary>
        /// Verifica se l'oggetto rappresenta un macroelemento
        /// </summary>
        public override Boolean isMacroElement
        {
            // An interface is never a macroelement.
            get { return false; }
        }

        /// <summary>
        /// Exposes the last analysis state through the base state type. It is null until a state is
        /// assigned.
        /// </summary>
        public override BaseObjectStateDBclass state => _status;

        #endregion

        #region Proprietà opertive

        /// <summary>
        /// Ritorna lo spessore minimo dei dei due elementi collegati con l'interfaccia;
        /// </summary>
        [Browsable(false), SavedToDb("dbo.Interfaces"), Name("Thickness")]
        public double[] Thickness
        {
            get
            {
                return _thickness;
            }
            set
            {
                _thickness = value;
            }
        }

        /// <summary>
        /// Ritorna i 4 vertici dell'interfaccia
        /// </summary>
        [Browsable(false), SavedToDb("dbo.Interfaces"), Name("VInt3D")]
        public Microsoft.Xna.Framework.Vector3[] VInt3D
        {
            get
            {
                return _vInt3D;
            }
            set
            {
                _vInt3D = value;
            }
        }

        /// <summary>
        /// Ritorna i 4 vertici dell'interfaccia nel piano x,y
        /// </summary>
        [Browsable(false), SavedToDb("dbo.Interfaces"), Name("VInt2D")]
        public Microsoft.Xna.Framework.Vector2[] VInt2D
        {
            get
            {
                return _vInt2D;
            }
            set
            {
                _vInt2D = value;
            }
        }
        /// <summary>
        /// Chiave tag identificativa dei due nodi in cui grazie alle informazioni relative alla geometria deduce quali sono gli elementi collegati con questa Interfaccia
        /// </summary>
        [Browsable(false), SavedToDb("dbo.Interfaces"), Name("NodeKeys")]
        public Int32[] NodeKeys
        {
            get
            {
                return _nodeKeys;
            }
            set
            {
                _nodeKeys = value;
            }
        }


        /// <summary>
        /// Chiave tag identificativa del primo nodo in cui grazie alle informazioni relative alla geometria deduce quali sono gli elementi collegati con questa Interfaccia
        /// </summary>
        [Category("Geometry"),//1
        DisplayName("Node1"), //2
        Description("Tag identifier of Node 1"), //4
        ReadOnly(true), //4
        Browsable(true), //5
        Style(1, ElementTypeEnum.Node), //7
        Serialize("NodeKey1")] //6
        public Int32 NodeKey1
        {
            get
            {
                // Indexes _nodeKeys directly, so the array must already hold two entries before
                // NodeKey1 or NodeKey2 is read or set.
                return this._nodeKeys[0];
            }
            set
            {
                this._nodeKeys[0] = value;

            }
        }
        /// <summary>
        /// Chiave tag identificativa del secondo nodo in cui grazie alle informazioni relative alla geometria deduce quali sono gli elementi collegati con questa Interfaccia
        /// </summary>
        [Category("Geometry"), //1
        DisplayName("Node2"), //2
        Description("Tag identifier of Node 2"), //4
        ReadOnly(true), //4
        Browsable(true), //5
        Style(2, ElementTypeEnum.Node), //7
        Serialize("NodeKey2")]
        public Int32 NodeKey2
        {
            get
            {
                return this._nodeKeys[1];
            }
            set
            {
                this._nodeKeys[1] = value;
            }
        }

        /// <summary>
        /// Tag identificativo degli elementi collegati nel senso anti-orario rispetto al primo Node
        /// </summary>
        [Browsable(false)]
        public Int32[] ParentElementKey
        {
            get
            {
                return this._parentElementKey;
            }
            set
            {
                this._parentElementKey = value;
            }
        }

        /// <summary>
        /// Ritorna l'elemento parent1
        /// </summary>
        public Element parentElement1
        {
            get
            {
                // Always resolves through the global model, ignoring any partition;
                // GetOppositeElement is the partition-aware lookup. The key and type arrays must
                // have at least two entries.
                return Model.GetIstance().Collections.TryGetElement(this._parentElementKey[0], this._parentTypeElement[0]);
            }
        }

        /// <summary>
        /// Ritorna l'elemento parent2
        /// </summary>
        public Element parentElement2
        {
            get
            {
                return Model.GetIstance().Collections.TryGetElement(this._parentElementKey[1], this._parentTypeElement[1]);
            }
        }

        /// <summary>
        /// Ritorna un bool true se uno dei due parent è un Restraint Geo
        /// </summary>
        public Boolean isGeo
        {
            get
            {
                // True when either parent is a Restraint flagged isGeo. Both parents are resolved
                // from the global model, not from a partition.
                if (this.parentElement1 is Restraint r1 && r1.isGeo)
                    return true;
                if (this.parentElement2 is Restraint r2 && r2.isGeo)
                    return true;
                return false;
            }
        }





        /// <summary>
        /// Tag identificativo del primo elemento collegato
        /// </summary>
        [Category("Parent"), //1
        DisplayName("ParentElement1"), //2
        Description("Element 1 connected by this interface"), //4
        ReadOnly(true), //4
        Browsable(true), //5
        Style(1, ElementTypeEnum.ElementFromTextbox)  //7
        ]
        public String ParentElement1
        {
            get
            {
                // Shown as "type:key", for example a key of 7 appears after the type name as ":7".
                return $"{this._parentTypeElement[0]}:{this._parentElementKey[0]}";
            }
        }

        /// <summary>
        /// Tag identificativo del secondo elemento collegato
        /// </summary>
        [Category("Parent"), //1
        DisplayName("ParentElement2"), //2
        Description("Element 2 connected by this interface"), //4
        ReadOnly(true), //4
        Browsable(true), //5
        Style(2, ElementTypeEnum.ElementFromTextbox)  //7
        ]
        public String ParentElement2
        {
            get
            {
                return $"{this._parentTypeElement[1]}:{this._parentElementKey[1]}";
            }
        }

        /// <summary>
        /// Tag identificativo del primo elemento collegato
        /// </summary>
        [Browsable(false), SavedToDb("dbo.Interfaces"), Serialize("ParentElementKey1")]
        public Int32 ParentElementKey1
        {
            get
            {
                // Indexes _parentElementKey directly, so it must be allocated with two entries
                // first. The same applies to the other Parent*1 and Parent*2 accessors.
                return this._parentElementKey[0];
            }
            set
            {
                this._parentElementKey[0] = value;
            }
        }

        /// <summary>
        /// Tag identificativo del tipo di elemento del primo elemento collegato
        /// </summary>
        [Browsable(false), SavedToDb("dbo.Interfaces"), Serialize("ParentTypeElement1")]
        public ElementTypeEnum ParentTypeElement1
        {
            get
            {
                return this._parentTypeElement[0];
            }
            set
            {
                this._parentTypeElement[0] = value;
            }
        }

        /// <summary>
        /// Tag identificativo ID del secondo elemento collegato
        /// </summary>
        [Browsable(false), SavedToDb("dbo.Interfaces"), Serialize("ParentElementKey2")]
        public Int32 ParentElementKey2
        {
            get
            {
                return this._parentElementKey[1];
            }
            set
            {
                this._parentElementKey[1] = value;
            }
        }

        /// <summary>
        /// Tag identificativo del tipo di elemento del secondo elemento collegato
        /// </summary>
        [Browsable(false), SavedToDb("dbo.Interfaces"), Serialize("ParentTypeElement2")]
        public ElementTypeEnum ParentTypeElement2
        {
            get
            {
                return this._parentTypeElement[1];
            }
            set
            {
                this._parentTypeElement[1] = value;
            }
        }

        /// <summary>
        /// Ritorna i tag degli elementi
        /// </summary>
        [Browsable(false)]
        public ElementTypeEnum[] ParentTypeElement
        {
            get
            {
                return _parentTypeElement;
            }
            set
            {
                _parentTypeElement = value;
            }
        }



        /// <summary>
        /// Numero di vincoli interni molla trasversali lungo la prima direzione
        /// </summary>
        [Category("Advanced"), //1
            DisplayName("Nrow"), //2
            Description("Number of links per each row"), //4
            ReadOnly(false), //4
            Browsable(true), //5
            Dimension(DimensionalFigureEnum.Pure), //7
            Validation(ValidationTypeEnum.IntegerPositiveOrZero), //7
            Serialize("Nrow"),
            SavedToDb("dbo.Interfaces")]
        public Int32 Nrow
        {
            get
            {
                return this._nrow;
            }
            set
            {
                this._nrow = value;
            }
        }
        /// <summary>
        /// Numero di vincoli interni molla trasversali lungo la stessa direzione
        /// </summary>

        [Serialize("Nspring"), SavedToDb("dbo.Interfaces")]
        public Int32 Nspring
        {
            get
            {
                // Nspring and Ncol read and write the same field _ncol. Nspring is the persisted
                // name and Ncol the one shown in the grid, so changing either one changes both.
                return this._ncol;
            }
            set
            {
                this._ncol = value;
            }
        }
        /// <summary>
        /// Numero di vincoli interni molla trasversali lungo la seconda direzione
        /// </summary>
        [Category("Advanced"), //1
            DisplayName("Ncol"), //2
            Description("Number of links per each column"), //4
            ReadOnly(false), //4
            Browsable(true), //5
            Dimension(DimensionalFigureEnum.Pure), //7
            Validation(ValidationTypeEnum.IntegerPositiveOrZero)] //7
        public Int32 Ncol
        {
            get
            {
                // Shares _ncol with Nspring; see above.
                return this._ncol;
            }
            set
            {
                this._ncol = value;
            }
        }
        /// <summary>
        /// Ritorna il numero totale di vincoli bottom
        /// </summary>
        /// <returns></returns>
        public Int32 GetNumTrasv()
        {
            // Total count of transverse links on the grid. For example, Nrow 3 and Ncol 4 give 12.
            // If either count is zero, the result is zero.
            return this._ncol * this._nrow;
        }
        /// <summary>
        /// numero di elementi discreti presenti tra i bottom e il vincolo ideale passante esattamente tra i due elementi.
        /// </summary>
        [Category("Advanced"), //1
            DisplayName("Ngroup"), //2
            Description("Number of layer of the interface"), //4
            ReadOnly(true), //4
            Browsable(true), //5
            Dimension(DimensionalFigureEnum.Pure), //7
            Validation(ValidationTypeEnum.IntegerPositiveOrZero), //7
            SavedToDb("dbo.Interfaces"),
            Serialize("Ngroup")]
        public Int32 Ngroup
        {
            get
            {
                return this._nGroup;
            }
            set
            {
                this._nGroup = value;
            }
        }
        /// <summary>
        /// Lunghezza dell'interfaccia
        /// </summary>
        [Category("Advanced"), //1
            DisplayName("Length"), //2
            Description("Length of the interface"), //4
            ReadOnly(true), //4
            Browsable(true), //5
            Dimension(DimensionalFigureEnum.Len), //7
            Validation(ValidationTypeEnum.Positive), //7
            SavedToDb("dbo.Interfaces"),
            Serialize("Length")]
        public Double Length
        {
            get
            {
                return this._length;
            }
            set
            {
                this._length = value;
            }
        }
        /// <summary>
        /// Massima dimensione per la discretizzazione degli elementi beam.
        /// </summary>
        [Category("Advanced"), //1
            DisplayName("Imax"), //2
            Description("Massima dimensione per la discretizzazione"), //4
            ReadOnly(false), //4
            Browsable(true), //5
            Dimension(DimensionalFigureEnum.Len), //7
            Validation(ValidationTypeEnum.Positive),
            SavedToDb("dbo.Interfaces"),
            Serialize("Imax")//7
        ]
        public Double Imax
        {
            get
            {
                return this._imax;
            }
            set
            {
                this._imax = value;
            }
        }
        /// <summary>
        /// Numero di vincoli da applicare sull'elemento
        /// </summary>
        [Category("Advanced"), //1
         DisplayName("DimAffTot"), //2
         Description("DimAffTot"), //4
         ReadOnly(true), //4
         Browsable(true), //5
         Dimension(DimensionalFigureEnum.Pure), //7
         Validation(ValidationTypeEnum.IntegerPositiveOrZero), //7
         SavedToDb("dbo.Interfaces"),
         Serialize("DimAffTot")]
        public Int32 DimAffTot
        {
            get
            {
                return this._dimAffTot;
            }
            set
            {
                this._dimAffTot = value;
            }
        }
        /// <summary>
        /// Ritorna la dimenzionalità dell'elemento ovverto la dimenziomalità dei dof
        /// </summary>
        /// <returns></returns>
        public override Int32 GetDimAffTot()
        {
            // Returns the stored value set through DimAffTot; it is not recomputed here.
            return this._dimAffTot;
        }

        /// <summary>
        /// Restituisce o imposta la matrice di rigidezza dell'interfaccia aggiornata su tutta la geometria, include moltipplicata per ogni vincolo l'area del vincolo stesso e successivamente moltiplicato per tutti i vincoli
        /// </summary>
        [Browsable(false), SavedToDb("dbo.Interfaces"), Name("Kf")]
        public Double[] Kf
        {
            get
            {
                return _kf;
            }
            set
            {
                _kf = value;
            }
        }
        /// <summary>
        /// Ritorna la lista di Sommmeto Trasversali
        /// </summary>
        [Browsable(false), SavedToDb("dbo.Springs")]
        [SerializeList( "Trasv1", true, false, 0, "Spring", false,false)]
        public List<Spring> Trasv_1
        {
            get
            {
                return this._trasv_1;
            }
            set
            {
                this._trasv_1 = value;
            }
        }
        /// <summary>
        /// Ritorna la lista di Sommmeto Trasversali
        /// </summary>
        [Browsable(false), SavedToDb("dbo.Springs")]
        [SerializeList("Trasv2", true, false, 0, "Spring", false, false)]
        public List<Spring> Trasv_2
        {
            get
            {
                return this._trasv_2;
            }
            set
            {
                this._trasv_2 = value;
            }
        }
        /// <summary>
        /// Ritorna la lista di Sommmeto Longitudinali
        /// </summary>
        [Browsable(false), SavedToDb("dbo.Springs")]
        [SerializeList("Slid", true, false, 0, "Spring", false, false)]
        public List<Spring> Slid
        {
            get
            {
                return this._slid;
            }
            set
            {
                this._slid = value;
            }
        }
        /// <summary>
        /// Ritorna la lista di Sommmeto perpendicolari al piano del muro
        /// </summary>
        [Browsable(false), SavedToDb("dbo.Springs")]
        [SerializeList("SlidOutPlan", true, false, 0, "Spring", false, false)]
        public List<Spring> SlidOutPlan
        {
            get
            {
                return _slidOutPlan;
            }
            set
            {
                _slidOutPlan = value;
            }
        }
       
       
        /// <summary>
        /// Numero di vincoli bottom
        /// </summary>
        [Browsable(false), SavedToDb("dbo.Interfaces")]
        public Int32[] DimAff
        {
            get
            {
                return this._dimAff;
            }
            set
            {
                this._dimAff = value;
            }
        }

        /// <summary>
        /// Ritorna l'oggetto InterfaceState relativo all'ultima analisi eseguita
        /// </summary>
        [Browsable(false)]
        public InterfaceState Status
        {
            get
            {
                return this._status;
            }
            set
            {
                this._status = value;
            }
        }
        #endregion

        #region Proprietà visualizzazione
        /// <summary>
        /// Imposta la proprietà Browsable degli attributi della Spring.
        /// </summary>
        /// <param name="browsable"></param>
        public static void SetResponseBrowsableAttribute(Boolean browsable)
        {
            // The names built here must match the property names exactly. The loop runs from 1 to
            // 12 inclusive, covering U1 to U12, so renaming or adding a response property means
            // updating this list as well.
            for (Int32 i = 1; i <= 12; i++)
            {
                SetBrowsableAttribute(typeof(Interface), "U" + i.ToString(), browsable);
            }

            // Force and moment results are toggled with the displacements, so the grid shows or
            // hides all response values together.
            SetBrowsableAttribute(typeof(Interface), "R1", browsable);
            SetBrowsableAttribute(typeof(Interface), "R2", browsable);
            SetBrowsableAttribute(typeof(Interface), "R3", browsable);
            SetBrowsableAttribute(typeof(Interface), "M1", browsable);
            SetBrowsableAttribute(typeof(Interface), "M2", browsable);
            SetBrowsableAttribute(typeof(Interface), "M3", browsable);


        }
        /// <summary>
        /// Ritorna o imposta la componente dello spostamento traslazionale lungo X nel sistema globale
        /// </summary>
        [Category("Response"),//1
        DisplayName("U1"), //2
        Description("Displacement U1"), //4
        ReadOnly(true), //4
        Browsable(false), //5
        Dimension(DimensionalFigureEnum.Len), //7
        Validation(ValidationTypeEnum.None),
        Name("U1")]
        public Double U1
        {
            get
            {
                // With no analysis state, the getter returns the Defs.Null sentinel instead of
                // throwing. The setter has no such guard and needs _status to be assigned first.
                // The same pattern repeats for U2 to U12.
                return this._status == null ? TeltaZo.Defs.Null : this._status.U[0];
            }
            set
            {
                // Writes straight into the state's U array, which must hold at least 12 entries so
                // that U12 (index 11) is in range.
                this._status.U[0] = value;
            }
        }
        /// <summary>
        /// Ritorna o imposta la componente dello spostamento traslazionale lungo Y nel sistema globale
        /// </summary>
        [Category("Response"),//1
        DisplayName("U2"), //2
        Description("Displacement U2"), //4
        ReadOnly(true), //4
        Browsable(false), //5
        Dimension(DimensionalFigureEnum.Len), //7
        Validation(ValidationTypeEnum.None), //7
        Name("U2")]
        public Double U2
        {
            get
            {
                return this._status == null ? TeltaZo.Defs.Null : this._status.U[1];
            }
            set
            {
                this._status.U[1] = value;
            }
        }
        /// <summary>
        /// Ritorna o imposta la componente dello spostamento traslazionale lungo Z nel sistema globale
        /// </summary>
        [Category("Response"),//1
        DisplayName("U3"), //2
        Description("Displacement U3"), //4
        ReadOnly(true), //4
        Browsable(false), //5
        Dimension(DimensionalFigureEnum.Len), //7
        Validation(ValidationTypeEnum.None), //7
        Name("U3")]
        public Double U3
        {
            get
            {
                return this._status == null ? TeltaZo.Defs.Null : this._status.U[2];
            }
            set
            {
                this._status.U[2] = value;
            }
        }
        /// <summary>
        /// Ritorna o imposta la componente dello spostamento rotazionale lungo X nel sistema globale
        /// </summary>
        [Category("Response"),//1
        DisplayName("U4"), //2
        Description("Displacement U4"), //4
        ReadOnly(true), //4
        Browsable(false), //5
        Dimension(DimensionalFigureEnum.Len), //7
        Validation(ValidationTypeEnum.None), //7
        Name("U4")]
        public Double U4
        {
            get
            {
                return this._status == null ? TeltaZo.Defs.Null : this._status.U[3];
            }
            set
            {
                this._status.U[3] = value;
            }
        }
        /// <summary>
        /// Ritorna o imposta la componente dello spostamento rotazionale lungo Y nel sistema globale
        /// </summary>
        [Category("Response"),//1
        DisplayName("U5"), //2
        Description("Rotation U5"), //4
        ReadOnly(true), //4
        Browsable(false), //5
        Dimension(DimensionalFigureEnum.Angle), //7
        Validation(ValidationTypeEnum.None), //7
        Name("U5")]
        public Double U5
        {
            get
            {
                return this._status == null ? TeltaZo.Defs.Null : this._status.U[4];
            }
            set
            {
                this._status.U[4] = value;
            }
        }
        /// <summary>
        /// Ritorna o imposta la componente dello spostamento rotazionale lungo Z nel sistema globale
        /// </summary>
        [Category("Response"),//1
        DisplayName("U6"), //2
        Description("Rotation U6"), //4
        ReadOnly(true), //4
        Browsable(false), //5
        Dimension(DimensionalFigureEnum.Angle), //7
        Validation(ValidationTypeEnum.None), //7
        Name("U6")]
        public Double U6
        {
            get
            {
                return this._status == null ? TeltaZo.Defs.Null : this._status.U[5];
            }
            set
            {
                this._status.U[5] = value;
            }
        }
        /// <summary>
        /// Ritorna o imposta la componente dello spostamento traslazionale lungo X nel sistema globale
        /// </summary>
        [Category("Response"),//1
        DisplayName("U7"), //2
        Description("Displacement U7"), //4
        ReadOnly(true), //4
        Browsable(false), //5
        Dimension(DimensionalFigureEnum.Len), //7
        Validation(ValidationTypeEnum.None), //7
        Name("U7")]
        public Double U7
        {
            get
            {
                return this._status == null ? TeltaZo.Defs.Null : this._status.U[6];
            }
            set
            {
                this._status.U[6] = value;
            }
        }
        /// <summary>
        /// Ritorna o imposta la componente dello spostamento traslazionale lungo Y nel sistema globale
        /// </summary>
        [Category("Response"),//1
        DisplayName("U8"), //2
        Description("Displacement U8"), //4
        ReadOnly(true), //4
        Browsable(false), //5
        Dimension(DimensionalFigureEnum.Len), //7
        Validation(ValidationTypeEnum.None), //7
        Name("U8")]
        public Double U8
        {
            get
            {
                return this._status == null ? TeltaZo.Defs.Null : this._status.U[7];
            }
            set
            {
                this._status.U[7] = value;
            }
        }
        /// <summary>
        /// Ritorna o imposta la componente dello spostamento traslazionale lungo Z nel sistema globale
        /// </summary>
        [Category("Response"),//1
        DisplayName("U9"), //2
        Description("Displacement U9"), //4
        ReadOnly(true), //4
        Browsable(false), //5
        Dimension(DimensionalFigureEnum.Len), //7
        Validation(ValidationTypeEnum.None), //7
        Name("U9")]
        public Double U9
        {
            get
            {
                return this._status == null ? TeltaZo.Defs.Null : this._status.U[8];
            }
            set
            {
                this._status.U[8] = value;
            }
        }
        /// <summary>
        /// Ritorna o imposta la componente dello spostamento rotazionale lungo X nel sistema globale
        /// </summary>
        [Category("Response"),//1
        DisplayName("U10"), //2
        Description("Displacement U10"), //4
        ReadOnly(true), //4
        Browsable(false), //5
        Dimension(DimensionalFigureEnum.Len), //7
        Validation(ValidationTypeEnum.None), //7
        Name("U10")]
        public Double U10
        {
            get
            {
                return this._status == null ? TeltaZo.Defs.Null : this._status.U[9];
            }
            set
            {
                this._status.U[9] = value;
            }
        }
        /// <summary>
        /// Ritorna o imposta la componente dello spostamento rotazionale lungo Y nel sistema globale
        /// </summary>
        [Category("Response"),//1
        DisplayName("U11"), //2
        Description("Displacement U11"), //4
        ReadOnly(true), //4
        Browsable(false), //5
        Dimension(DimensionalFigureEnum.Len), //7
        Validation(ValidationTypeEnum.None), //7
        Name("U11")]
        public Double U11
        {
            get
            {
                return this._status == null ? TeltaZo.Defs.Null : this._status.U[10];
            }
            set
            {
                this._status.U[10] = value;
            }
        }
        /// <summary>
        /// Ritorna o imposta la componente dello spostamento rotazionale lungo Z nel sistema globale
        /// </summary>
        [Category("Response"),//1
        DisplayName("U12"), //2
        Description("Displacement U12"), //4
        ReadOnly(true), //4
        Browsable(false), //5
        Dimension(DimensionalFigureEnum.Len), //7
        Validation(ValidationTypeEnum.None), //7
        Name("U12")]
        public Double U12
        {
            get
            {
                return this._status == null ? TeltaZo.Defs.Null : this._status.U[11];
            }
            set
            {
                this._status.U[11] = value;
            }
        }
        /// <summary>
        /// Ritorna la risultante R1 in direzione dell'asse x locale
        /// </summary>
        [Category("Response"), //1
        DisplayName("R1"), //2
        Description("Resultant force R1 in local x-axis direction"), //4
        ReadOnly(true), //4
        Browsable(false), //5
        Dimension(DimensionalFigureEnum.Force),// 8
        Validation(ValidationTypeEnum.None), //7
        Name("R1")]
        public Single R1
        {
            get
            {
                // Unlike the U getters, this reads _status without a null check, so it needs an
                // assigned state. The same holds for R2, R3 and M1 to M3.
                return this._status.Forces.X;
            }
        }

        /// <summary>
        /// Ritorna la risultante R2 in direzione dell'asse y locale
        /// </summary>
        [Category("Response"), //1
        DisplayName("R2"), //2
        Description("Resultant force R2 in local y-axis direction"), //4
        ReadOnly(true), //4
        Browsable(false), //5
        Dimension(DimensionalFigureEnum.Force), //8
        Validation(ValidationTypeEnum.None), //7
        Name("R2")]
        public Single R2
        {
            get
            {
                return this._status.Forces.Y;
            }
        }

        /// <summary>
        /// Ritorna la risultante R3 in direzione dell'asse z locale
        /// </summary>
        [Category("Response"), //1
        DisplayName("R3"), //2
        Description("Resultant force R3 in local z-axis direction"), //4
        ReadOnly(true), //4
        Browsable(false), //5
        Dimension(DimensionalFigureEnum.Force), //8
        Validation(ValidationTypeEnum.None), //7
        Name("R3")]
        public Single R3
        {
            get
            {
                return this._status.Forces.Z;
            }
        }

        /// <summary>
        /// Ritorna la risultante di flessione M1 in direzione dell'asse x locale
        /// </summary>
        [Category("Response"), //1
        DisplayName("M1"), //2
        Description("Resultant bending moment M1 in local x-axis direction"), //4
        ReadOnly(true), //4
        Browsable(false), //5
        Dimension(DimensionalFigureEnum.Moment),  //8
        Validation(ValidationTypeEnum.None), //7
        Name("M1")]
        public Single M1
        {
            get
            {
                return this._status.BendingMoments.X;
            }
        }

        /// <summary>
        /// Ritorna la risultante di flessione M2 in direzione dell'asse y locale
        /// </summary>
        [Category("Response"), //1
        DisplayName("M2"), //2
        Description("Resultant bending moment M2 in local y-axis direction"), //4
        ReadOnly(true), //4
        Browsable(false), //5
        Dimension(DimensionalFigureEnum.Moment), //8
        Validation(ValidationTypeEnum.None), //7
        Name("M2")]
        public Single M2
        {
            get
            {
                return this._status.BendingMoments.Y;
            }
        }

        /// <summary>
        /// Ritorna la risultante di flessione M3 in direzione dell'asse z locale
        /// </summary>
        [Category("Response"), //1
        DisplayName("M3"), //2
        Description("Resultant bending moment M3 in local z-axis direction"), //4
        ReadOnly(true), //4
        Browsable(false), //5
        Dimension(DimensionalFigureEnum.Moment), //8
        Validation(ValidationTypeEnum.None), //7
        Name("M3")]
        public Single M3
        {
            get
            {
                return this._status.BendingMoments.Z;
            }
        }

        #endregion

        #region Private Data
        /// <summary>
        /// Tag identificativi delle facce con i quali è collegata all'elemento strutturale
        /// </summary>
        [SavedToDb("dbo.Interfaces"), Name("Faces")]
        public Int32[] Faces
        {
            get
            {
                return _faces;
            }
            set
            {
                _faces = value;
            }
        }
        /// <summary>
        /// Tag identificativi della prima faccia con i quali è collegata all'elemento strutturale
        /// </summary>
        [Serialize("Face1"), SavedToDb("dbo.Interfaces")]
        public Int32 Face1
        {
            get
            {
                // Indexes _faces directly, so it must hold two entries before Face1 or Face2 is
                // used.
                return this._faces[0];
            }
            set
            {
                this._faces[0] = value;
            }
        }
        /// <summary>
        /// Tag identificativi della seconda faccia con i quali è collegata all'elemento strutturale
        /// </summary>
        [Serialize("Face2"), SavedToDb("dbo.Interfaces")]
        public Int32 Face2
        {
            get
            {
                return this._faces[1];
            }
            set
            {
                this._faces[1] = value;
            }
        }
        #endregion
    }



}
