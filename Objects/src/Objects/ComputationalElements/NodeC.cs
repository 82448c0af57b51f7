/*
 * Represents a computational node with six slots. It holds a key into the model's Nodes
 * collection, master and slave element lists as key/type pairs, a NodeCState, and six
 * AfferenceMatrix entries. Entry i maps slot i onto positions of a global vector through Read_Gdl
 * and Read_Alfa. UpdateUElem uses that map to add values read from a LinearSystem into Status.U,
 * and SetVelocityAcceleration uses it to fill Status.V and Status.A from two vectors.
 * IsRestrained, IsFrameConnected and IsTrussConnected each scan the slave list for one element
 * type.
 */
using MatrixManager;
using Objects.Analyses;
using Objects.ElementStates;
using TeltaZo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace Objects.ComputationalElements
{
  /// <summary>
  /// Class mapped with table dbo.Nodes that represents a computational node from which come out a set of afferent elements that converge on it.
  /// </summary>
    [Serializable]
    public class NodeC:ComputationalElement
    {
    const int dimAffTot = 6;

    int _nodeKey;
    List<KeyElementTypePair> _masterElements;
    List<KeyElementTypePair> _slaveElements;
    NodeCState _status;
    /// <summary>
    /// The six null placeholders let slot i be assigned by index. Every entry must be replaced by a
    /// real AfferenceMatrix before UpdateUElem or SetVelocityAcceleration runs, because both read
    /// Aff[i].N for every i.
    /// </summary>
    List<AfferenceMatrix> _Aff = new List<AfferenceMatrix>(Enumerable.Repeat((AfferenceMatrix)null, dimAffTot));
    double[] _p = new double[dimAffTot];
  

    #region Properties

    public NodeCState Status
    {
      get { return _status; }
      set { _status = value; }
    }
    [Category("Parent"), DisplayName("NodeKey"), Description("NodeKey element"), ReadOnly(true), Browsable(true)]
    [SavedToDb("dbo.NodeC")]
    [Serialize("NodeKey", null, true, int.MaxValue, false, 0, false, false, false)]
    public int NodeKey
    {
      get { return _nodeKey; }
      set { _nodeKey = value; }
    }
    [Browsable(false)]
    [SerializeList("AfferenceMatrices", false, false, 0, "AfferenceMatrix", false, false)]
    public override List<AfferenceMatrix> Aff
    {
      get { return _Aff; }
      set { _Aff = value; }
    }
    [SavedToDb("dbo.NodeCMasterElements"), IndexDb(true)]
    [Browsable(false)]
    [SerializeList("MasterElements", false, false, 0, "MasterElement", false, false)]
    public List<KeyElementTypePair> MasterElements
    {
      get { return _masterElements; }
      set { _masterElements = value; }
    }
    [SavedToDb("dbo.NodeCSlaveElements"), IndexDb(true)]
    [Browsable(false)]
    [SerializeList("SlaveElements", false, false, 0, "SlaveElement", false, false)]
    public List<KeyElementTypePair> SlaveElements
    {
      get { return _slaveElements; }
      set { _slaveElements = value; }
    }
    [SavedToDb("dbo.NodeC")]
    [Serialize("IsIndipendent", null, true, int.MaxValue, false, 0, false, false, false)]
    public bool IsIndipendent { get; set; } = true;
    [Browsable(false)]
    public override double[] P { get => _p; set => _p = value; }

    #endregion

    #region Properties get only
    public override bool isMacroElement => false;
    public Node node
    {
      get 
      {
       // Looked up afresh from the model singleton on each read, keyed by NodeKey.
       return ModelLibrary.Model.GetIstance().Collections.Nodes[_nodeKey]; 
      }
    }
    public override Objects.ElementStates.BaseObjectStateDBclass state => _status;
    #endregion
    #region Methods
    public NodeC()
    {
      Init();
    }
    public void Init()
    {
      // Init is public; calling it again swaps in a new NodeCState and empty master and slave
      // lists.
      TypeElem = ElementTypeEnum.NodeC;
      _status = new NodeCState();
      _masterElements = new List<KeyElementTypePair>();
      _slaveElements  = new List<KeyElementTypePair>();
      F = new Vector(6);
    }
    /// <summary>
    /// Il nodo computazionale è soggetto ad un vincolo esterno
    /// </summary>
    public bool IsRestrained()
    {
      // Only the slave list is checked, and an empty list gives false. IsFrameConnected and
      // IsTrussConnected use the same scan.
      foreach (KeyElementTypePair elem in _slaveElements)
      {
        if (elem.Value == ElementTypeEnum.Restraint)
          return true;
      }
      return false;
    }
    /// <summary>
    /// Il nodo computazionale è subordinato ad un elemento di tipo frame
    /// </summary>
    public bool IsFrameConnected()
    {
      foreach (KeyElementTypePair elem in _slaveElements)
      {
        if (elem.Value == ElementTypeEnum.Frame)
          return true;
        
      }
      return false; 
    }
    /// <summary>
    /// Il nodo computazionale è subordinato ad un elemento di tipo truss
    /// </summary>
    public bool IsTrussConnected()
    {
      foreach (KeyElementTypePair elem in _slaveElements)
      {
        if (elem.Value == ElementTypeEnum.Truss)
          return true;
      }
      return false;
    }
    /// <summary>
    /// Returns the maximum number of degrees of freedom for this node
    /// </summary>
    public override int GetDimAffTot()
    {
      return dimAffTot;
    }
    public override int[] GetNodeKeysList()
    {
      return new int[] { NodeKey };
    }
    public override void UpdateUElem(LinearSystem LS)
    {
      for (int i = 0; i < Aff.Count; i++)
      {
        for (int j = 0; j < Aff[i].N; j++)
        {
          // Read_Gdl is treated as one-based, hence the -1. Values are added to Status.U without
          // resetting it first. Example: Aff[i] with N = 2, Gdl 3 and 7, and Alfa 1 and 0.5 adds
          // GetX(2)*1 + GetX(6)*0.5.
          Status.U[i] += LS.GetX(Aff[i].Read_Gdl(j) - 1) * Aff[i].Read_Alfa(j);
        }
      }
    }
    public void SetVelocityAcceleration(Vector V, Vector A)
    {
      // V and A are created on first use with six entries each; an Aff holding more than six
      // entries would index past them.
      if (Status.V == null)
        Status.V = new double[6];
      if (Status.A == null)
        Status.A = new double[6];
      for (int i = 0; i < Aff.Count; i++)
      {
        // Unlike in UpdateUElem, each slot is reset to 0 before summing, so repeated calls do not
        // accumulate.
        Status.V[i] = 0;
        Status.A[i] = 0;
        for (int j = 0; j < Aff[i].N; j++)
        {
          Status.V[i] += V[Aff[i].Read_Gdl(j) - 1] * Aff[i].Read_Alfa(j);
          Status.A[i] += A[Aff[i].Read_Gdl(j) - 1] * Aff[i].Read_Alfa(j);
        }
      }
    }
    public override void UpdateDomain(LinearSystem LS, IntegratorState state)
    {
      // The state argument is not used; only UpdateUElem runs.
      UpdateUElem(LS);
    }
    public override double MaxU()
    {
      // Returns the largest absolute entry of Status.U. For U = {-3, 1, 2} this is max(3, 2) = 3.
      // LINQ Min and Max throw on an empty array.
      return Math.Max(Math.Abs(Status.U.Min()), Math.Abs(Status.U.Max()));
    }

    #endregion
  }
}
