/*
 * Holds seven-component U, V and A arrays and a stiffness value K for one boundary-condition node,
 * keyed by the parent's key within an analysis step. SetInitial resets the parent's Diag and
 * zeroes U, and CopyFrom takes K and U from a node's current status.
 */
using System;
using TeltaZo;
using UtilityLibrary.Tipi;


namespace Objects.ElementStates
{
    [Serializable]
    public class NodeBCState : BaseObjectStateDBclass
    {
        int _parentKey;
        double _k;

        /// <summary>
        /// Every persisted property here is tagged with the same SavedToDb table name.
        /// </summary>
        [SavedToDb("dbo.NodeBCStates"), IndexDb(true), Serialize("ParentKey")]
        public int ParentKey
        {
            get { return _parentKey; }
            set { _parentKey = value; }
        }

        /// <summary>
        /// Seven entries each; IsValid, SetInitial and CopyFrom index 0 to 6 without checking
        /// lengths.
        /// </summary>
        double[] _u = new double[7];
        double[] _v = new double[7];
        double[] _a = new double[7];

        [SavedToDb("dbo.NodeBCStates"), Serialize("U")]
        public double[] U { get { return _u; } set { _u = value; } }
        [SavedToDb("dbo.NodeBCStates"), Serialize("V")]
        public double[] V { get { return _v; } set { _v = value; } }
        [SavedToDb("dbo.NodeBCStates"), Serialize("A")]
        public double[] A { get { return _a; } set { _a = value; } }
        [SavedToDb("dbo.NodeBCStates"), Serialize("K")]
        public double K { get { return _k; } set { _k = value; } }

        public NodeBCState()
            : base()
        {
            Init(ElementTypeEnum.NodeBCState);
        }
        
        public NodeBCState(Int32 parent): base()
        {
            Init(ElementTypeEnum.NodeBCState);
            _parentKey = parent;
        }

        /// <summary>
        /// Checks K and U only; V and A are not examined.
        /// </summary>
        public override bool IsValid()
        {
            bool _isValid = true;

            _isValid &= IsValid(_k);
            
            for (int i = 0; i < 7; i++)
            {
                _isValid &= IsValid(_u[i]);
            }
            return _isValid;
        }

        /// <summary>
        /// Sets Diag.K_tang back to Diag.K before calling Diag.SetInitial, then zeroes U. V, A and
        /// this state's own K are left unchanged.
        /// </summary>
        public void SetInitial(Objects.NodeBC parent)
        {
            parent.Diag.K_tang = parent.Diag.K;
            parent.Diag.SetInitial();
            for (int i = 0; i < 7; i++) _u[i] = 0;
        }

        /// <summary>
        /// Copies K and the seven U values from the node's current status; V and A are not copied.
        /// </summary>
        public void CopyFrom(Objects.NodeBC source)
        {
            _parentKey = source.Key;
            _k = source.Status._k;
            for (int i = 0; i < 7; i++) _u[i] = source.Status._u[i];
        }

    }
}
