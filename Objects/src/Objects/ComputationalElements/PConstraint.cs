/*
 * Declares a constraint element that carries a list of node keys, plus a separate row shape,
 * PConstraintDBclass, with the integers ParentKey, Key and Value. Both types are marked SavedToDb
 * for dbo.PConstraintNodeKeys.
 */
using Objects.ElementStates;
using TeltaZo;
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;

namespace Objects.ComputationalElements
{
  [Serializable]
  public class PConstraint : Element
  {
    #region Properties


    [SavedToDb("dbo.PConstraintNodeKeys")]
    [SerializeList("NodeKeys", false, false, 0, "Key", false, false)]
    public List<int> NodeKeys
    {
      get { return _nodeKeys; }
      set { _nodeKeys = value; }
    }
    #endregion
    /// <summary>
    /// _nodeKeys has no initializer and Init does not create it, so NodeKeys is null until
    /// something assigns it.
    /// </summary>
    List<int> _nodeKeys;

    #region Methods


    public PConstraint()
    {
      Init();
    }

    #endregion
    /// <summary>
    /// The only setup is the element type; no collection is allocated.
    /// </summary>
    private void Init()
    {
      TypeElem = ElementTypeEnum.PConstraint;
    }

  }

  public class PConstraintDBclass
  {
    #region Fields
    int _ParentKey;
    int _Key;
    int _Value;
    #endregion
    #region Properties
    /// <summary>
    /// ParentKey and Key both carry IndexDb(true), while Value does not.
    /// </summary>
    [SavedToDb("dbo.PConstraintNodeKeys"), IndexDb(true)]
    [Serialize("ParentKey", null, true, int.MaxValue, false, 0, false, false, false)]
    public int ParentKey
    {
      get { return _ParentKey; }
      set { _ParentKey = value; }
    }
    [SavedToDb("dbo.PConstraintNodeKeys"), IndexDb(true)]
    [Serialize("Key", null, true, int.MaxValue, false, 0, false, false, false)]
    public int Key
    {
      get { return _Key; }
      set { _Key = value; }
    }
    [SavedToDb("dbo.PConstraintNodeKeys")]
    [Serialize("Value", null, true, int.MaxValue, false, 0, false, false, false)]
    public int Value
    {
      get { return _Value; }
      set { _Value = value; }
    }

    #endregion
    #region Methods
    public PConstraintDBclass()
    {

    }

    #endregion
  }

}
