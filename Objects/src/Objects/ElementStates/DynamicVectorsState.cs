/*
 * Holds one Dof index with scalar V and U values for a given analysis, combination and step, and
 * registers itself as a DynamicVectorsState element when constructed. IsValid checks U and V only.
 */
using System;
using Objects.ElementStates;
using TeltaZo;
using UtilityLibrary.Tipi;

namespace Objects.ElementStates
{
    [Serializable]
    public class DynamicVectorsState : BaseObjectStateDBclass
    {
        int _dof;
        double _v, _u;

        [Serialize("Dof")]
        public int Dof
        {
            get { return _dof; }
            set { _dof = value; }
        }

        [Serialize("V")]
        public double V
        {
            get { return _v; }
            set { _v = value; }
        }

        [Serialize("U")]
        public double U
        {
            get { return _u; }
            set { _u = value; }
        }

        public DynamicVectorsState()
            : base()
        {
            Init(ElementTypeEnum.DynamicVectorsState);
        }

        public override bool IsValid()
        {
            bool _isValid = true;
            // The &= chain checks every value instead of returning early, so a single invalid
            // value makes the result false.
            _isValid &= IsValid(_u);
            _isValid &= IsValid(_v);

            return _isValid;
        }
    }
}
