/*
 * Holds the solved state of one InterfaceMF: displacement and force arrays sized to the parent's
 * DimAffTot, local resultant forces and moments, three stiffness matrices, and two extra matrices
 * that are set only for elasto-plastic sliding springs. Init allocates everything and, when the
 * parent already has transverse springs, resets them through SetInitial. Private attribute-tagged
 * properties flatten the first six U entries and the two vectors into scalar serialized fields.
 */
using MatrixManager;
using Microsoft.Xna.Framework;
using System;
using TeltaZo;

namespace Objects
{
    [Serializable]
    public class InterfaceStateMF : Objects.ElementStates.BaseObjectStateDBclass
    {
        private int _parentKey;

        /// <summary>
        /// These six-entry arrays are defaults; Init replaces both with arrays of DimAffTot
        /// entries.
        /// </summary>
        double[] _u = new double[6];
        double[] _f = new double[6];

        Vector3 _forces;
        Vector3 _bendingMoments;

        MatrixManager.MatrixBase _k;
        MatrixManager.MatrixBase _kslid;
        MatrixManager.MatrixBase _kslidOutPlan;
        MatrixManager.MatrixBase _kslidPl;
        MatrixManager.MatrixBase _kslidOutPlanPl;

        [SerializeAttribute("ParentKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public int ParentKey
        {
            get { return _parentKey; }
            set { _parentKey = value; }
        }

        public double[]  U{
			get{return _u;}
			set{_u = value;}
		}

        /// <summary>
        /// A read past the end returns the TeltaZo.Defs.Null sentinel, and a write past the end is
        /// dropped, so U1 to U6 serialize whatever length U has.
        /// </summary>
        double GetU(int index)
        {
            if (_u.Length <= index)
                return TeltaZo.Defs.Null;
            return _u[index];
        }

        void SetU(int index, double value)
        {
            if (_u.Length > index)
                _u[index] = value;
        }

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

        public Vector3 Forces{
			get { return _forces; }
			set { _forces = value;}
		}
        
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

		public double[] F{
			get{return _f;}
			set{_f = value;}
		}

		public MatrixManager.MatrixBase K{
			get{return _k;}
			set{_k = value;}
		}

		public MatrixManager.MatrixBase KslidOutPlan
		{
			get{return _kslidOutPlan;}
			set{_kslidOutPlan = value;}
		}

		public MatrixManager.MatrixBase Kslid
		{
			get{return _kslid;}
			set{_kslid = value;}
		}

		public MatrixManager.MatrixBase KslidPl
		{
			get{return _kslidPl;}
			set{_kslidPl = value;}
		}

		public MatrixManager.MatrixBase KslidOutPlanPl
		{
			get{return _kslidOutPlanPl;}
			set{_kslidOutPlanPl = value;}
		}

		public InterfaceStateMF () { }

		/// <summary>
		/// Init already calls SetInitial when the parent has Trasv, so passing setInitial as true
		/// runs the reset a second time.
		/// </summary>
		public InterfaceStateMF (InterfaceMF parent, bool setInitial = false)
		{
			_parentKey = parent.Key;
			Init (parent);
			if (setInitial)
				SetInitial (parent);

		}

		public void Init (InterfaceMF I)
		{
			_k = new MatrixBase (true, I.DimAff [0], I.DimAff [0]);
			_kslid = new MatrixBase (true, I.DimAff [1], I.DimAff [1]);
			_kslidOutPlan = new MatrixBase (true, I.DimAff [2], I.DimAff [2]);

			/* se il vincolo è plasto-elastico creo una matrice con 
			 * un minor numero di righe nelle quali inserisco le variazioni di U per i nodi 
			 * azionati da vincolo con comportamento elasto-plastico
			 */
			if (I.Slid [0].Type == UtilityLibrary.Tipi.SpringTypeEnum.ModMohr)
				_kslidPl = new MatrixBase (false, 2, 6);
			else if (I.Slid [0].Type == UtilityLibrary.Tipi.SpringTypeEnum.UserSteel)
				_kslidPl = new MatrixBase (false, 2, 6);

			// Both choices look only at the first spring of each kind. For any type other than
			// ModMohr or UserSteel, KslidPl and KslidOutPlanPl are not assigned, so they are null
			// on a fresh instance.
			if (I.SlidOutPlan [0].Type == UtilityLibrary.Tipi.SpringTypeEnum.ModMohr)
				_kslidOutPlanPl = new MatrixBase (false, 4, 8);
			else if (I.SlidOutPlan [0].Type == UtilityLibrary.Tipi.SpringTypeEnum.UserSteel)
				_kslidOutPlanPl = new MatrixBase (false, 4, 8);

			// Replacing U and F here drops any earlier values. Their new length sets how many
			// entries SetInitial and CopyFrom touch.
			U = new double[I.DimAffTot];
			F = new double[I.DimAffTot];
			if (I.Trasv != null)
				SetInitial (I);
		}

		public void SetInitial (InterfaceMF I)
		{
			// Transverse springs are stored row by row with Nspring per row, so row j, spring i
			// sits at j * Nspring + i. Slid and SlidOutPlan hold one spring per column.
			for (int i = 0; i < I.Nspring; i++) {
				for (int j = 0; j < I.Nrow; j++)
					I.Trasv [j * I.Nspring + i].SetInitial ();
			}
			for (int i = 0; i < I.Nspring; i++) {
				I.Slid [i].SetInitial ();
				I.SlidOutPlan [i].SetInitial ();
			}
			for (int i = 0; i < I.DimAffTot; i++) {
				U [i] = 0;
				F [i] = 0;
			}
		}

		/// <summary>
		/// Takes the parent interface rather than another state and reads its Status. It copies
		/// DimAffTot entries of U and F plus both resultant vectors; matrices are not copied. This
		/// state's arrays must hold at least DimAffTot entries.
		/// </summary>
		public void CopyFrom (InterfaceMF source)
		{
			_parentKey = source.Key;
			for (int i = 0; i < source.DimAffTot; ++i) {
				U [i] = source.Status.U [i];
				F [i] = source.Status.F [i];
			}
			_bendingMoments = source.Status._bendingMoments;
			_forces = source.Status._forces;
		}

        /// <summary>
        /// Uses the same weighted sum as InterfaceState: each 1-based Read_Gdl index is shifted to
        /// 0-based for GetX and scaled by Read_Alfa.
        /// </summary>
        public double Compute_du(ref InterfaceMF I, ref LinearSystem A, int i)
        {
            double output = 0;
            for (int j = 0; j < I.Aff[i].N; ++j)
                output += A.GetX(I.Aff[i].Read_Gdl(j) - 1) * I.Aff[i].Read_Alfa(j);
            return output;
        }
    }
}
