/*
 * Holds the solved state of one interface: twelve displacement entries, a matching force array,
 * the local resultant forces and bending moments, and three stiffness matrices sized from the
 * parent Interface. The parent is reached only by key through the Model singleton, so GlobalForces
 * and GlobalBendingMoments need that interface to be registered there. Private attribute-tagged
 * properties flatten the vectors and the U array into scalar serialized fields. A state built from
 * a key alone has null matrices until Init runs. SetInitial resets the parent's springs and zeroes
 * the arrays before a new analysis.
 */
using MatrixManager;
using Microsoft.Xna.Framework;
using ModelLibrary;
using TeltaZo;
using System;
using System.Linq;

namespace Objects
{
    [Serializable]
    public class InterfaceState : Objects.ElementStates.BaseObjectStateDBclass
    {
        /// <summary>
        /// Key of the owning Interface in Model.GetIstance().Collections.Interfaces, used by the
        /// global-rotation getters.
        /// </summary>
        int _parentKey;

        public double Evd;
        /// <summary>
        /// The three arrays have twelve slots, and SetInitial zeroes only the first DimAffTot of
        /// them, so that count must not exceed twelve.
        /// </summary>
        double[] _u = new double[12];
        double[] _v = new double[12];
        double[] _fd = new double[12];

        Vector3 _forces;
        Vector3 _bendingMoments;

        int _dimAffTot;
        MatrixManager.MatrixBase _k;
        MatrixManager.MatrixBase _kslid;
        MatrixManager.MatrixBase _kslidOutPlan;

        /// <summary>
        /// Returns one of the six local resultant components by index: 0 to 2 are force X, Y and Z,
        /// and 3 to 5 are bending moment X, Y and Z. So F(4) gives the moment about Y, and any
        /// other index yields 0.
        /// </summary>
        public float F(int i)
        {
            switch (i)
            {
                case 0:
                    return _forces.X;
                case 1:
                    return _forces.Y;
                case 2:
                    return _forces.Z;
                case 3:
                    return _bendingMoments.X;
                case 4:
                    return _bendingMoments.Y;
                case 5:
                    return _bendingMoments.Z;
                default:
                    return 0;
            }
        }

        public Vector3 GlobalForces
        {
            // Looks up the parent by key on every read and rotates the local force vector into the
            // global frame; the stored value stays local.
            get { return Model.GetIstance().Collections.Interfaces[_parentKey].ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(_forces); }
        }

        public Vector3 GlobalBendingMoments
        {
            get { return Model.GetIstance().Collections.Interfaces[_parentKey].ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(_bendingMoments); }
        }

        public Vector3 Forces{
            get { return _forces; }
			set { _forces = value;}
		}

        /// <summary>
        /// Serialization accessor for a single component, so the Vector3 is stored as three scalar
        /// fields.
        /// </summary>
        [SerializeAttribute("ForceX", null, true, int.MaxValue, false, 0, false, false, false)]
		float forceX{
			get { return _forces.X; }
			set { _forces.X = value;}
		}

        [SerializeAttribute("ForceY", null, true, int.MaxValue, false, 0, false, false, false)]
		float forceY{
			get { return _forces.Y; }
			set { _forces.Y = value;}
		}

        [SerializeAttribute("ForceZ", null, true, int.MaxValue, false, 0, false, false, false)]
		float forceZ{
			get { return _forces.Z; }
			set { _forces.Z = value;}
		}

		public Vector3 BendingMoments{
			get { return _bendingMoments; }
			set { _bendingMoments = value;}
		}

        [SerializeAttribute("BendingMomentsX", null, true, int.MaxValue, false, 0, false, false, false)]
        float bendingMomentsX
		{
			get { return _bendingMoments.X; }
			set { _bendingMoments.X = value;}
		}

        [SerializeAttribute("BendingMomentsY", null, true, int.MaxValue, false, 0, false, false, false)]
        float bendingMomentsY
		{
			get { return _bendingMoments.Y; }
			set { _bendingMoments.Y = value;}
		}

        [SerializeAttribute("BendingMomentsZ", null, true, int.MaxValue, false, 0, false, false, false)]
        float bendingMomentsZ
		{
			get { return _bendingMoments.Z; }
			set { _bendingMoments.Z = value;}
		}

        [SerializeAttribute("ParentKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public int ParentKey
        {
            get { return _parentKey; }
            set { _parentKey = value; }
        }

        public MatrixManager.MatrixBase K
        {
            get { return _k; }
            set { _k = value; }
        }

        public MatrixManager.MatrixBase KslidOutPlan
        {
            get { return _kslidOutPlan; }
            set { _kslidOutPlan = value; }
        }

        public MatrixManager.MatrixBase Kslid
        {
            get { return _kslid; }
            set { _kslid = value; }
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

        public double[] Fd
        {
            get { return _fd; }
            set { _fd = value; }
        }

        /// <summary>
        /// A read past the array end returns the TeltaZo.Defs.Null sentinel instead of throwing, so
        /// a shorter U array still serializes all twelve fields.
        /// </summary>
        double GetU(int index)
        {
            if (_u.Length <= index)
                return TeltaZo.Defs.Null;
            return _u[index];
        }

        /// <summary>
        /// A write past the array end is dropped, so when twelve serialized values are loaded into
        /// a shorter array, only those that fit are kept.
        /// </summary>
        void SetU(int index, double value)
        {
            if (_u.Length > index)
                _u[index] = value;
        }

        /// <summary>
        /// U1 to U12 map to indices 0 to 11 through GetU and SetU.
        /// </summary>
        [SerializeAttribute("U1", null, true, int.MaxValue, false, 0, false, false, false)]
        double u1
        {
            get { return GetU(0); }
            set { SetU(0, value); }
        }

        [SerializeAttribute("U2", null, true, int.MaxValue, false, 0, false, false, false)]
        double u2
        {
            get { return GetU(1); }
            set { SetU(1, value); }
        }

        [SerializeAttribute("U3", null, true, int.MaxValue, false, 0, false, false, false)]
        double u3
        {
            get { return GetU(2); }
            set { SetU(2, value); }
        }

        [SerializeAttribute("U4", null, true, int.MaxValue, false, 0, false, false, false)]
        double u4
        {
            get { return GetU(3); }
            set { SetU(3, value); }
        }

        [SerializeAttribute("U5", null, true, int.MaxValue, false, 0, false, false, false)]
        double u5
        {
            get { return GetU(4); }
            set { SetU(4, value); }
        }

        [SerializeAttribute("U6", null, true, int.MaxValue, false, 0, false, false, false)]
        double u6
        {
            get { return GetU(5); }
            set { SetU(5, value); }
        }

        [SerializeAttribute("U7", null, true, int.MaxValue, false, 0, false, false, false)]
        double u7
        {
            get { return GetU(6); }
            set { SetU(6, value); }
        }

        [SerializeAttribute("U8", null, true, int.MaxValue, false, 0, false, false, false)]
        double u8
        {
            get { return GetU(7); }
            set { SetU(7, value); }
        }

        [SerializeAttribute("U9", null, true, int.MaxValue, false, 0, false, false, false)]
        double u9
        {
            get { return GetU(8); }
            set { SetU(8, value); }
        }

        [SerializeAttribute("U10", null, true, int.MaxValue, false, 0, false, false, false)]
        double u10
        {
            get { return GetU(9); }
            set { SetU(9, value); }
        }

        [SerializeAttribute("U11", null, true, int.MaxValue, false, 0, false, false, false)]
        double u11
        {
            get { return GetU(10); }
            set { SetU(10, value); }
        }

        [SerializeAttribute("U12", null, true, int.MaxValue, false, 0, false, false, false)]
        double u12
        {
            get { return GetU(11); }
            set { SetU(11, value); }
        }

        public InterfaceState() { }

        /// <summary>
        /// Stores the parent key and allocates the matrices. With setInitial it also resets the
        /// parent's springs and zeroes the arrays.
        /// </summary>
        public InterfaceState(Interface parent, bool setInitial = false)
        {
            _parentKey = parent.Key;
            Init(parent);
            if (setInitial)
                SetInitial(parent);
        }
        
        /// <summary>
        /// Takes only the key and the total count; K, Kslid and KslidOutPlan stay null until Init
        /// is called.
        /// </summary>
        public InterfaceState(int parent, int dimAffTot)
        {
            _parentKey = parent;
            _dimAffTot = dimAffTot;
        }

        /// <summary>
        /// Makes each matrix square with a size taken from the parent's DimAff: entry 0 for K,
        /// entry 1 for Kslid and entry 2 for KslidOutPlan. Calling it again replaces all three
        /// matrices.
        /// </summary>
        public void Init(Interface I)
        {
            _k = new MatrixBase(true, I.DimAff[0], I.DimAff[0]);
            _kslid = new MatrixBase(true, I.DimAff[1], I.DimAff[1]);
            _kslidOutPlan = new MatrixBase(true, I.DimAff[2], I.DimAff[2]);
            _dimAffTot = I.DimAffTot;
        }

        public void SetInitial(Interface I)
        {
            Evd = 0;
            // Transverse springs are stored row by row with Ncol per row, so row k, column j sits
            // at k * Ncol + j. The second group is touched only when Ngroup is 2.
            for (int j = 0; j < I.Ncol; j++)
            {
                for (int k = 0; k < I.Nrow; k++)
                {
                    I.Trasv_1[k * I.Ncol + j].SetInitial();
                    if (I.Ngroup == 2)
                        I.Trasv_2[k * I.Ncol + j].SetInitial();
                }
            }
            // The first group uses Slid[0] and SlidOutPlan[0] and [1]; a second group adds Slid[1]
            // and SlidOutPlan[2] and [3].
            I.Slid[0].SetInitial();
            I.SlidOutPlan[0].SetInitial();
            I.SlidOutPlan[1].SetInitial();
            if (I.Ngroup == 2)
            {
                I.Slid[1].SetInitial();
                I.SlidOutPlan[2].SetInitial();
                I.SlidOutPlan[3].SetInitial();
            }
            // Zeroes this state's U and Fd and the parent's F over the first DimAffTot entries.
            for (int j = 0; j < I.DimAffTot; j++)
            {
                U[j] = 0;
                I.F[j] = 0;
                _fd[j] = 0;
            }
            // Checks the K matrix of the parent's Status, not of this instance, and when that K is
            // missing it allocates this instance's matrices through Init.
            if (I.Status != null && I.Status.K == null)
            {
                Init(I);
            }
        }

        /// <summary>
        /// Builds one displacement as a weighted sum of solver unknowns. For each term j of Aff[i],
        /// the 1-based degree of freedom from Read_Gdl is shifted to 0-based for GetX and
        /// multiplied by Read_Alfa. With two terms on dofs 3 and 7 and weights 1 and -1, the result
        /// is x[2] - x[6].
        /// </summary>
        public double Compute_du(ref Interface I, ref LinearSystem A, int i)
        {
            double output = 0;
            for (int j = 0; j < I.Aff[i].N; ++j)
                output += A.GetX(I.Aff[i].Read_Gdl(j) - 1) * I.Aff[i].Read_Alfa(j);
            return output;
        }


        /// <summary>
        /// Uses &amp;= rather than &amp;&amp; so every component is evaluated. Any invalid value
        /// among the six resultants or the twelve U entries makes the whole state invalid; Fd and
        /// Evd are not checked.
        /// </summary>
        public override bool IsValid()
        {
            bool valid = true;
            valid &= IsValid(_forces.X);
            valid &= IsValid(_forces.Y);
            valid &= IsValid(_forces.Z);
            valid &= IsValid(_bendingMoments.X);
            valid &= IsValid(_bendingMoments.Y);
            valid &= IsValid(_bendingMoments.Z);
            for (int k=0; k<12;++k)
                valid &= IsValid(_u[k]);
            return valid;
        }

        /// <summary>
        /// Keeps an envelope of absolute peaks: each U entry, force and moment becomes the larger
        /// of its own value and the magnitude of the other's. Own values are not made absolute, so
        /// the envelope should start from a zeroed state. For example, starting at 0 and taking -3
        /// and then 2 gives 3.
        /// </summary>
        public void SetEnvelope(InterfaceState other)
        {
            for (int k = 0; k < 12; ++k)
                _u[k] = Math.Max(_u[k], Math.Abs(other._u[k]));
            _forces.X = Math.Max(_forces.X, Math.Abs(other._forces.X));
            _forces.Y = Math.Max(_forces.Y, Math.Abs(other._forces.Y));
            _forces.Z = Math.Max(_forces.Z, Math.Abs(other._forces.Z));
            _bendingMoments.X = Math.Max(_bendingMoments.X, Math.Abs(other._bendingMoments.X));
            _bendingMoments.Y = Math.Max(_bendingMoments.Y, Math.Abs(other._bendingMoments.Y));
            _bendingMoments.Z = Math.Max(_bendingMoments.Z, Math.Abs(other._bendingMoments.Z));
        }

        /// <summary>
        /// Copies the key, the count, U, the forces and the moments; the matrices, Fd and Evd keep
        /// their own values. Array.Copy uses the other's length, so this U must be at least as
        /// long.
        /// </summary>
        public void CopyFrom(InterfaceState other)
        {
            _parentKey = other._parentKey;
            _dimAffTot = other._dimAffTot;
            Array.Copy(other._u, _u, other._u.Length);
            _forces.X = other._forces.X;
            _forces.Y = other._forces.Y;
            _forces.Z = other._forces.Z;
            _bendingMoments.X = other._bendingMoments.X;
            _bendingMoments.Y = other._bendingMoments.Y;
            _bendingMoments.Z = other._bendingMoments.Z;
        }

    }
}
