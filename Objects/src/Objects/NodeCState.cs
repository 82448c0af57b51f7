/*
 * Stores a per-node state keyed to a parent through ParentKey, which is indexed. It holds a
 * six-entry U array and separate V and A arrays. The serializer reads and writes U as six scalar
 * fields named U1 to U6. IsValid checks the U entries, SetInitial zeroes them, and CopyFrom takes
 * the parent key and U values from a NodeC.
 */
using System;
using UtilityLibrary;
using TeltaZo;
using System.Windows.Forms;
using MatrixManager;
using UtilityLibrary.Tipi;
using System.Windows.Controls;

namespace Objects
{
    [Serializable]
    public class NodeCState : Objects.ElementStates.BaseObjectStateDBclass
    {
        int _parentKey;
        /// <summary>
        /// The u1..u6 wrappers and the loops index 0..5, so an array assigned through U needs at
        /// least six entries.
        /// </summary>
        double[] _u = new double[6];
        /// <summary>
        /// V and A start null; nothing here allocates them.
        /// </summary>
        double[] _v;
        double[] _a;

        [IndexDb(true)]
        [Serialize("ParentKey", DefaultValue = int.MaxValue)]
        public int ParentKey
        {
            get { return _parentKey; }
            set { _parentKey = value; }
        }
        public double[] U
        {
            get { return _u; }
            set { _u = value; }
        }

        public double[] V
        {
            get { return _v; }
            set { _v = value; }
        }

        public double[] A
        {
            get { return _a; }
            set { _a = value; }
        }
        public bool Processed;

        public NodeCState()
        {
            this.Init(ElementTypeEnum.NodeCState);
        }
        public NodeCState(int parent)
        {
            this.Init(ElementTypeEnum.NodeCState);

            _parentKey = parent;
        }

        /// <summary>
        /// Goes through the U property, so it reads and writes whichever array U currently holds.
        /// </summary>
        [Serialize("U1", DefaultValue = int.MaxValue)]
        private double u1
        {
            get { return U[0]; }
            set { U[0] = value; }
        }
        [Serialize("U2", DefaultValue = int.MaxValue)]
        private double u2
        {
            get { return U[1]; }
            set { U[1] = value; }
        }
        [Serialize("U3", DefaultValue = int.MaxValue)]
        private double u3
        {
            get { return U[2]; }
            set { U[2] = value; }
        }
        [Serialize("U4", DefaultValue = int.MaxValue)]
        private double u4
        {
            get { return U[3]; }
            set { U[3] = value; }
        }
        [Serialize("U5", DefaultValue = int.MaxValue)]
        private double u5
        {
            get { return U[4]; }
            set { U[4] = value; }
        }
        [Serialize("U6", DefaultValue = int.MaxValue)]
        private double u6
        {
            get { return U[5]; }
            set { U[5] = value; }
        }

        public override bool IsValid()
        {
            bool valid = true;
            // With &= every entry is checked, and one invalid entry makes the result false.
            for (int i = 0; i < 6; i++)
                valid &= this.IsValid(_u[i]);
            return valid;
        }


        /// <summary>
        /// The parent argument is not read, and ParentKey is left unchanged.
        /// </summary>
        public void SetInitial(ComputationalElements.NodeC parent)
        {
            for (int i = 0; i < 6; i++)
                _u[i] = 0;
        }

        /// <summary>
        /// Values are copied one by one into this object's own array, so the two arrays stay
        /// separate; source.Status must be non-null.
        /// </summary>
        public void CopyFrom(ComputationalElements.NodeC source)
        {
            _parentKey = source.Key;
            for (int i = 0; i < 6; i++)
                _u[i] = source.Status._u[i];
        }

    }
}
