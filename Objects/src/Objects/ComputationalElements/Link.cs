/*
 * Models a deformable two-node link element. It stores two node keys, two computational-node keys,
 * six paired stiffness-type and stiffness values, a local axes angle and a link type, and exposes
 * each one as an attributed property for display, persistence and serialization. Setting LinkType
 * or any StiffnessTypeN calls RefreshAttributeProperty, which recomputes which stiffness entries
 * are browsable, so the visible fields follow the chosen types. GetProperties walks the same two
 * six-entry arrays by index to build a space-separated text of stiffness values in N_mm_s_deg
 * units, and ConvStiffness picks the dimension for each index. The Get… overrides return the same
 * backing fields that the properties use.
 */
using MatrixManager;
using Objects.Analyses;
using Objects.ElementStates;
using TeltaZo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;

namespace Objects.ComputationalElements
{
  /// <summary>
  /// Class mapped with table dbo.Links that represents a deformable link between two rigid elements contrary to the rigid link
  /// </summary>
    [DisplayName("Link")]
    public class Link : ComputationalElement
    {
      #region Fields

      /// <summary>
      /// Both key arrays are read at fixed indexes 0 and 1 through NodeKey1/NodeKey2 and
      /// NodeCKey1/NodeCKey2, so any array assigned through NodeKeys or NodeCKeys must hold at
      /// least two entries.
      /// </summary>
      private int[] _nodeKeys  = new int[2] ; // Tags dei due nodi
      private int[] _nodeCKeys = new int[2]; // Tags dei due nodi computazionali
      int _parentKey; // Posto per la generazione del link . Proseguendo il concetto di Parent e Parent type nelle istanze di parti di mesh mi serve per sapere di sapere (conservando la stessa gerarchia dei 4 nodi di una shell, scusate il gioco di parole) da chi ho generato ?
      ElementTypeEnum _parentTypeElement;
      /// <summary>
      /// _aff has no initializer, so Aff returns null until something assigns it.
      /// </summary>
      List<AfferenceMatrix> _aff;
      /// <summary>
      /// _StiffnessType and _stiffness are parallel six-entry arrays. Entry i of one pairs with
      /// entry i of the other in StiffnessTypeN/StiffnessN (N = i + 1), in RefreshAttributeProperty
      /// and in GetProperties.
      /// </summary>
      StiffnessLinkTypeEnum[] _StiffnessType = new StiffnessLinkTypeEnum[6];
      float _localAxesAngle;
      LinkTypeBradeviaEnum _LinkType;

      /// <summary>
      /// for link bradevia
      /// axisymmetric springs and double rotational spring
      /// </summary>
      float[] _stiffness = new float[6];

      #endregion

      #region Properties get only

      public override bool isMacroElement => false;

      /// <summary>
      /// Link keeps no state object, so state is always null here, while NodeC returns its
      /// NodeCState.
      /// </summary>
      public override Objects.ElementStates.BaseObjectStateDBclass state => null;

      #endregion

      #region Properties

      [Category("Parent"), DisplayName("ParentKey"), Description("Key element that generated this object"), ReadOnly(true), Browsable(true)]
      [SavedToDb("dbo.Links")]
      [Serialize("ParentKey", null, true, int.MaxValue, false, 0, false, false, false)]
      public int ParentKey
      {
        get { return _parentKey; }
        set { _parentKey = value; }
      }

      [Category("Parent"), DisplayName("ParentElementType"), Description("Type element that generated this object"), ReadOnly(true), Browsable(true)]
      [SavedToDb("dbo.Links")]
      [Serialize("ParentTypeElement", null, true, int.MaxValue, false, 0, false, false, false)]
      public ElementTypeEnum ParentTypeElement
      {
        get { return _parentTypeElement; }
        set { _parentTypeElement = value; }
      }

      /// <summary>
      /// NodeKey1 and NodeKey2 carry Serialize but no SavedToDb; only this whole-array property
      /// carries the SavedToDb mark for dbo.Links.
      /// </summary>
      [Browsable(false)]
      [SavedToDb("dbo.Links")]
      [Name("NodeKeys")]
      public int[] NodeKeys
      {
        get { return _nodeKeys; }
        set { _nodeKeys = value; }
      }

      [Category("Geometry"), DisplayName("Node1"), Description("Tag identifier of Node 1"), ReadOnly(true), Browsable(true)]
      [Style(1, ElementTypeEnum.Node)]
      [Serialize("NodeKey1", null, true, int.MaxValue, false, 0, false, false, false)]
      public int NodeKey1
      {
        // Reads and writes slot 0 of the same array returned by NodeKeys and GetNodeKeysList, so
        // all three views always agree.
        get { return _nodeKeys[0]; }
        set { _nodeKeys[0] = value; }
      }

      [Category("Geometry"), DisplayName("Node2"), Description("Tag identifier of Node 2"), ReadOnly(true), Browsable(true)]
      [Style(2, ElementTypeEnum.Node)]
      [Serialize("NodeKey2", null, true, int.MaxValue, false, 0, false, false, false)]
      public int NodeKey2
      {
        get { return _nodeKeys[1]; }
        set { _nodeKeys[1] = value; }
      }

      [Browsable(false)]
      [SavedToDb("dbo.Links")]
      [Name("NodeCKeys")]
      public int[] NodeCKeys
      {
        get { return _nodeCKeys; }
        set { _nodeCKeys = value; }
      }

      [Category("Geometry"), DisplayName("NodeC1"), Description("Key of computational node 1"), ReadOnly(true), Browsable(true)]
      [Style(1, ElementTypeEnum.NodeC)]
      [Serialize("NodeCKey1", null, true, int.MaxValue, false, 0, false, false, false)]
      public int NodeCKey1
      {
        get { return _nodeCKeys[0]; }
        set { _nodeCKeys[0] = value; }
      }

      [Category("Geometry"), DisplayName("NodeC2"), Description("Key of computational node 2"), ReadOnly(true), Browsable(true)]
      [Style(2, ElementTypeEnum.NodeC)]
      [Serialize("NodeCKey2", null, true, int.MaxValue, false, 0, false, false, false)]
      public int NodeCKey2
      {
        get { return _nodeCKeys[1]; }
        set { _nodeCKeys[1] = value; }
      }

      [Browsable(false)]
      [SerializeList("AfferenceMatrices", false, false, 0, "AfferenceMatrix", false, false)]
      public override List<AfferenceMatrix> Aff
      {
        get { return _aff; }
        set { _aff = value; }
      }

      [Category("Geometry"), DisplayName("Alpha"), Description("Rotating angle of the local reference system"), ReadOnly(false), Browsable(true)]
      [Dimension(DimensionalFigureEnum.Angle)]
      [Validation(ValidationTypeEnum.None)]
      [SavedToDb("dbo.Links")]
      [Serialize("LocalAxesAngle", null, true, int.MaxValue, false, 0, false, false, false)]
      public float LocalAxesAngle
      {
        get { return _localAxesAngle; }
        set
        {
          _localAxesAngle = value;
          // Every assignment also passes the new angle to ReferenceSystem.RotateFrameAlfa, even
          // when the value is unchanged.
          ReferenceSystem.RotateFrameAlfa(_localAxesAngle);
        }
      }

      [Category("Material"), DisplayName("LinkType"), Description("LinkType"), ReadOnly(false), Browsable(true)]
      [SavedToDb("dbo.Links")]
      [Serialize("LinkType", null, true, int.MaxValue, false, 0, false, false, false)]
      public LinkTypeBradeviaEnum LinkType
      {
        get { return _LinkType; }
        set
        {
          _LinkType = value;
          // The refresh keeps Stiffness6 and StiffnessType6 in step with the new type, because
          // their visibility depends on LinkType.
          RefreshAttributeProperty(true);
        }
      }

      /// <summary>
      /// Like NodeKeys, this array carries the SavedToDb mark for all six values, while Stiffness1
      /// to Stiffness6 carry only Serialize.
      /// </summary>
      [Browsable(false)]
      [SavedToDb("dbo.Links")]
      [Name("Stiffness")]
      public float[] Stiffness
      {
        get { return _stiffness; }
        set { _stiffness = value; }
      }

      /// <summary>
      /// This array has no SavedToDb of its own; each StiffnessType1 to StiffnessType6 property has
      /// one, and each of them indexes into this same array.
      /// </summary>
      [Browsable(false)]
      public StiffnessLinkTypeEnum[] StiffnessLinkType
      {
        get { return _StiffnessType; }
        set { _StiffnessType = value; }
      }

      [Category("Material"), DisplayName("θy1"), Description("Rotation θy1"), ReadOnly(false), Browsable(true)]
      [SavedToDb("dbo.Links")]
      [Serialize("StiffnessType1", null, true, int.MaxValue, false, 0, false, false, false)]
      public StiffnessLinkTypeEnum StiffnessType1
      {
        get { return _StiffnessType[0]; }
        set
        {
          _StiffnessType[0] = value;
          // Every StiffnessTypeN setter triggers a refresh, so the matching StiffnessN is shown
          // only while its type is Deformable.
          RefreshAttributeProperty(true);
        }
      }

      /// <summary>
      /// 'ktheta1'
      /// Stiffness for rotation θy1
      /// </summary>
      [Category("Material"), DisplayName("kθy1"), Description("Stiffness1"), ReadOnly(false), Browsable(true)]
      [Dimension(DimensionalFigureEnum.RotationalStiffness)]
      [Serialize("Stiffness1", null, true, int.MaxValue, false, 0, false, false, false)]
      public float Stiffness1
      {
        get { return _stiffness[0]; }
        set { _stiffness[0] = value; }
      }

      [Category("Material"), DisplayName("θz1"), Description("Rotation θz1"), ReadOnly(false), Browsable(true)]
      [SavedToDb("dbo.Links")]
      [Serialize("StiffnessType2", null, true, int.MaxValue, false, 0, false, false, false)]
      public StiffnessLinkTypeEnum StiffnessType2
      {
        get { return _StiffnessType[1]; }
        set
        {
          _StiffnessType[1] = value;
          RefreshAttributeProperty(true);
        }
      }

      /// <summary>
      /// kθz1
      /// Stiffness for rotation θz1
      /// </summary>
      [Category("Material"), DisplayName("kθz1"), Description("Stiffness2"), ReadOnly(false), Browsable(true)]
      [Dimension(DimensionalFigureEnum.RotationalStiffness)]
      [Serialize("Stiffness2", null, true, int.MaxValue, false, 0, false, false, false)]
      public float Stiffness2
      {
        get { return _stiffness[1]; }
        set { _stiffness[1] = value; }
      }

      [Category("Material"), DisplayName("θy2"), Description("Rotation θy2"), ReadOnly(false), Browsable(true)]
      [SavedToDb("dbo.Links")]
      [Serialize("StiffnessType3", null, true, int.MaxValue, false, 0, false, false, false)]
      public StiffnessLinkTypeEnum StiffnessType3
      {
        get { return _StiffnessType[2]; }
        set
        {
          _StiffnessType[2] = value;
          RefreshAttributeProperty(true);
        }
      }

      [Category("Material"), DisplayName("kθy2"), Description("Stiffness3"), ReadOnly(false), Browsable(true)]
      [Dimension(DimensionalFigureEnum.RotationalStiffness)]
      [Serialize("Stiffness3", null, true, int.MaxValue, false, 0, false, false, false)]
      public float Stiffness3
      {
        get { return _stiffness[2]; }
        set { _stiffness[2] = value; }
      }

      [Category("Material"), DisplayName("θz2"), Description("Rotation θz2"), ReadOnly(false), Browsable(true)]
      [SavedToDb("dbo.Links")]
      [Serialize("StiffnessType4", null, true, int.MaxValue, false, 0, false, false, false)]
      public StiffnessLinkTypeEnum StiffnessType4
      {
        get { return _StiffnessType[3]; }
        set
        {
          _StiffnessType[3] = value;
          RefreshAttributeProperty(true);
        }
      }

      [Category("Material"), DisplayName("kθz2"), Description("Stiffness4"), ReadOnly(false), Browsable(true)]
      [Dimension(DimensionalFigureEnum.RotationalStiffness)]
      [Serialize("Stiffness4", null, true, int.MaxValue, false, 0, false, false, false)]
      public float Stiffness4
      {
        get { return _stiffness[3]; }
        set { _stiffness[3] = value; }
      }

      [Category("Material"), DisplayName("Δ"), Description("Elongation Δ"), ReadOnly(false), Browsable(true)]
      [SavedToDb("dbo.Links")]
      [Serialize("StiffnessType5", null, true, int.MaxValue, false, 0, false, false, false)]
      public StiffnessLinkTypeEnum StiffnessType5
      {
        get { return _StiffnessType[4]; }
        set
        {
          _StiffnessType[4] = value;
          RefreshAttributeProperty(true);
        }
      }

      /// <summary>
      /// Index 4 is the only entry whose Dimension is Stiffness rather than RotationalStiffness,
      /// and ConvStiffness formats index 4 with that same dimension.
      /// </summary>
      [Category("Material"), DisplayName("kΔ"), Description("Stiffness5"), ReadOnly(false), Browsable(true)]
      [Dimension(DimensionalFigureEnum.Stiffness)]
      [Serialize("Stiffness5", null, true, int.MaxValue, false, 0, false, false, false)]
      public float Stiffness5
      {
        get { return _stiffness[4]; }
        set { _stiffness[4] = value; }
      }

      /// <summary>
      /// Slot 5 counts only for an Axisymmetric link. For any other LinkType,
      /// RefreshAttributeProperty hides this property and GetProperties stops after five entries.
      /// </summary>
      [Category("Material"), DisplayName("θt"), Description("Rotation θt"), ReadOnly(false), Browsable(true)]
      [SavedToDb("dbo.Links")]
      [Serialize("StiffnessType6", null, true, int.MaxValue, false, 0, false, false, false)]
      public StiffnessLinkTypeEnum StiffnessType6
      {
        get { return _StiffnessType[5]; }
        set
        {
          _StiffnessType[5] = value;
          RefreshAttributeProperty(true);
        }
      }

      [Category("Material"), DisplayName("kθt"), Description("Stiffness6"), ReadOnly(false), Browsable(true)]
      [Dimension(DimensionalFigureEnum.RotationalStiffness)]
      [Serialize("Stiffness6", null, true, int.MaxValue, false, 0, false, false, false)]
      public float Stiffness6
      {
        get { return _stiffness[5]; }
        set { _stiffness[5] = value; }
      }

      public string GroupNameBradevia { get; set; }

      #endregion

      #region Methods

      public Link()
      {
        // Only the element type is set here. The key, stiffness-type and stiffness arrays come
        // from the field initializers, so every stiffness starts at 0 and every type starts at the
        // enum's zero value.
        TypeElem = ElementTypeEnum.Link;
      }

      public override void RefreshAttributeProperty(bool isRaisEvent = true)
      {
        // For slots 0 to 4, the StiffnessN property is browsable exactly when its type is
        // Deformable. Slot 5 also needs an Axisymmetric LinkType, and StiffnessType6 itself is
        // hidden for any other LinkType. Example: a non-axisymmetric link with _StiffnessType[5]
        // set to Deformable still hides both Stiffness6 and StiffnessType6.
        this.SetBrowsableAttribute("Stiffness1", _StiffnessType[0] == StiffnessLinkTypeEnum.Deformable);
        this.SetBrowsableAttribute("Stiffness2", _StiffnessType[1] == StiffnessLinkTypeEnum.Deformable);
        this.SetBrowsableAttribute("Stiffness3", _StiffnessType[2] == StiffnessLinkTypeEnum.Deformable);
        this.SetBrowsableAttribute("Stiffness4", _StiffnessType[3] == StiffnessLinkTypeEnum.Deformable);
        this.SetBrowsableAttribute("Stiffness5", _StiffnessType[4] == StiffnessLinkTypeEnum.Deformable);
        this.SetBrowsableAttribute("Stiffness6", _LinkType == LinkTypeBradeviaEnum.Axisymmetric && _StiffnessType[5] == StiffnessLinkTypeEnum.Deformable);
        this.SetBrowsableAttribute("StiffnessType6", _LinkType == LinkTypeBradeviaEnum.Axisymmetric);
        // The base call comes last, after all the browsable flags are set, and receives
        // isRaisEvent unchanged.
        base.RefreshAttributeProperty(isRaisEvent);
      }

      /// <summary>
      /// Returns the maximum number of degrees of freedom for this link
      /// </summary>
      public override int GetDimAffTot()
      {
        // Always 12, whatever the LinkType or stiffness types; NodeC returns 6.
        return 12;
      }

      public override int GetParentKey()
      {
        return _parentKey;
      }

      public override ElementTypeEnum GetParentTypeElement()
      {
        return _parentTypeElement;
      }

      /// <summary>
      /// Returns the backing array itself, so a caller that writes into it changes NodeKey1 and
      /// NodeKey2.
      /// </summary>
      public override int[] GetNodeKeysList()
      {
        return _nodeKeys;
      }

      /// <summary>
      /// Returns the backing array itself, so writes into it change NodeCKey1 and NodeCKey2.
      /// </summary>
      public override int[] GetNodeCKeysList()
      {
        return _nodeCKeys;
      }

      public string NodeNonStructuralNameBradevia()
      {
        // Prefixes Name with "NR": a link named L5 gives NRL5.
        return "NR" + Name;
      }

      public string GetProperties()
      {
        string properties = "";
        // An Axisymmetric link reports all six slots, and any other LinkType reports only slots 0
        // to 4, matching the slots RefreshAttributeProperty can show.
        int count = LinkType == LinkTypeBradeviaEnum.Axisymmetric ? 6 : 5;
        for (int i = 0; i < count; i++)
        {
          // A Rigid slot is written as the literal word rigid and its stored stiffness is ignored;
          // every other type, not only Deformable, is converted. Example: a non-axisymmetric link
          // with slot 0 Rigid and slots 1 to 4 Deformable yields "rigid k2 k3 k4 k5 " with a
          // trailing space, where each k comes from ConvStiffness.
          if (_StiffnessType[i] == StiffnessLinkTypeEnum.Rigid)
            properties += "rigid ";
          else
            properties = properties + ConvStiffness(i, _stiffness[i]) + " ";
        }
        return properties;
      }

      private string ConvStiffness(int i, double val)
      {
        // The N_mm_s_deg unit set is fixed here, so the text does not follow any other unit set.
        // The double value is narrowed to float before conversion.
        UnitSet unitSet = UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.N_mm_s_deg);
        // Index 4 is formatted as Stiffness and every other index as RotationalStiffness, matching
        // the Dimension attributes on Stiffness1 to Stiffness6. Any comma in the formatted text
        // becomes a dot.
        if (i == 4)
          return unitSet.ConvertFromBaseToString(Convert.ToSingle(val), DimensionalFigureEnum.Stiffness, false, 2, "F").Replace(',', '.');
        return unitSet.ConvertFromBaseToString(Convert.ToSingle(val), DimensionalFigureEnum.RotationalStiffness, false, 2, "F").Replace(',', '.');
      }

      #endregion
    }
}
