/*
 * Keeps the per-step state of one Frame: twelve-entry local vectors for displacement (U, its
 * increment dU and a committed copy) and forces (F, dF, Fq and committed copies). It also holds
 * the 12x12 matrix K, the K12/K22 blocks linking F and dU to the internal U_int values, and the
 * U_int arrays themselves. Compute_du fills dU from a solved LinearSystem, Commit snapshots the
 * current step, and revertToLastCommit and revertToStart roll back. Both constructors call Init,
 * which allocates K, and K_A reads through it. Only ParentKey and the scalar wrappers over U, F
 * and Fq carry Serialize attributes.
 */
using MatrixManager;

using System;
using UtilityLibrary;

namespace Objects
{
	// N.B. Soltanto l'oggetto Model si occupa di serializzare gli stati delle Frame che devo essere Branchate a quelli dei Node
	[Serializable]
	public class FrameState : Objects.ElementStates.BaseObjectStateDBclass
	{
		#region Variabili interne
		/// <summary>
		/// Key of the owning Frame, copied from parent.Key by the two-argument constructor; stays 0
		/// with the parameterless one.
		/// </summary>
		private int _parentKey;

		/// <summary>
		/// Increments of the internal values; nothing in this class allocates or writes them, so
		/// they are null until assigned.
		/// </summary>
		private double[] _du_int_fless12;
		private double[] _du_int_fless13;
		private double[] _du_int_ass;
		private double[] _du_int_tors;

		/// <summary>
		/// Internal values sized per Frame. The flexural arrays take two entries per interaction
		/// slot and axial/torsion one each, the same layout FrameInteractionState writes into. They
		/// must be assigned before SetInitial runs on a Frame with NI &gt; 0.
		/// </summary>
		private double[] _u_int_fless12;
		private double[] _u_int_fless13;
		private double[] _u_int_ass;
		private double[] _u_int_tors;

		/// <summary>
		/// 12x12 matrix created in Init; K_A exposes its A property.
		/// </summary>
		private MatrixManager.MatrixBase _k;
		private MatrixManager.MatrixBase _k12_I;
		private MatrixManager.MatrixBase _k12_p2;
		private MatrixManager.MatrixBase _k22_p2;
		private MatrixManager.MatrixBase _k12_p3;
		private MatrixManager.MatrixBase _k22_p3;
		private MatrixManager.MatrixBase _k12_ass;
		private MatrixManager.MatrixBase _k22_ass;
		private MatrixManager.MatrixBase _k12_tors;
		private MatrixManager.MatrixBase _k22_tors;
		private MatrixManager.MatrixBase _k12_SlidOpTor;
		private MatrixManager.MatrixBase _k12_SlidFless12;
		private MatrixManager.MatrixBase _k22_SlidOpTor;
		private MatrixManager.MatrixBase _k22_SlidFless12;
		/// <summary>
		/// A CSML matrix, unlike the MatrixBase blocks above; nothing in this class sets it, so it
		/// is null until assigned.
		/// </summary>
		private UtilityLibrary.CSML.Matrix _k22Inv;

		/// <summary>
		/// Each twelve-entry vector indexes the Frame's twelve local DOFs, the same index
		/// Compute_du loops over.
		/// </summary>
		private double[] _dU = new double[12];
		private double[] _Ucommited = new double[12];
		private double[] _u = new double[12];
		private double[] _df = new double[12];
		private double[] _f = new double[12];
		private double[] _fq = new double[12];
		private double[] _fcommitted = new double[12];
		private double[] _fq_committed = new double[12];

		#endregion Variabili interne

		#region ObjectState
		[UtilityLibrary.Tipi.IndexDb(true)]
		[TeltaZo.Serialize("ParentKey", null, true, int.MaxValue, false, 0, false, false, false)]
		public int ParentKey  //indice nello Frame (per avere la forza interna!!!!)
		{
			get { return _parentKey; }
			set { _parentKey = value; }
		}

        /// <summary>
        /// Snapshot of U taken by Commit and zeroed by revertToStart; revertToLastCommit does not
        /// copy it back into U.
        /// </summary>
        public double[] Ucommited
        {
            get { return _Ucommited; }
            set { _Ucommited = value; }
        }

        public double[] dU
        {
            get { return _dU; }
            set { _dU = value; }
        }
        public double[] U
        {
            get { return _u; }
            set { _u = value; }
        }
        /// <summary>
        /// Six entries allocated by Init; no commit or revert method touches it.
        /// </summary>
        public double[] LocalRotations { get; set; }





        #region K

        public MatrixManager.MatrixBase K   { get { return _k; } set { _k = value; } }

		/// <summary>
		/// Replacing K through this setter also changes what K_A reads and writes.
		/// </summary>
		public UtilityLibrary.CSML.Matrix K22Inv { get { return _k22Inv; } set { _k22Inv = value; } }

		//matrice che collega frames.Status.U_int con MIO.F
		public MatrixManager.MatrixBase K12_I { get { return _k12_I; } set { _k12_I = value; } }

		//matrice che collega F con U_int_fless12
		public MatrixManager.MatrixBase K12_p2 { get { return _k12_p2; } set { _k12_p2 = value; } }

		//matrice che collega dU con U_int_fless12 NOTARE CHE E' PRESENTE ANCHE K_A
		public MatrixManager.MatrixBase K22_p2 { get { return _k22_p2; } set { _k22_p2 = value; } }

		//matrice che collega F con U_int_fless13
		public MatrixManager.MatrixBase K12_p3 { get { return _k12_p3; } set { _k12_p3 = value; } }

		//matrice che collega dU con U_int_fless13  NOTARE CHE E' PRESENTE ANCHE K_A
		public MatrixManager.MatrixBase K22_p3 { get { return _k22_p3; } set { _k22_p3 = value; } }

		//matrice che collega F con U_int_ass
		public MatrixManager.MatrixBase K12_ass { get { return _k12_ass; } set { _k12_ass = value; } }

		//matrice che collega dU con U_int_ass  NOTARE CHE E' PRESENTE ANCHE K_A
		public MatrixManager.MatrixBase K22_ass { get { return _k22_ass; } set { _k22_ass = value; } }

		//matrice che collega F con U_int_tors
		public MatrixManager.MatrixBase K12_tors { get { return _k12_tors; } set { _k12_tors = value; } }

		//matrice che collega dU con U_int_tors NOTARE CHE E' PRESENTE ANCHE K_A
		public MatrixManager.MatrixBase K22_tors { get { return _k22_tors; } set { _k22_tors = value; } }

		//matrice che collega F con U_int_ass e U_int_tors
		public MatrixManager.MatrixBase K12_SlidOpTor { get { return _k12_SlidOpTor; } set { _k12_SlidOpTor = value; } }

		//matrice che collega dU con U_int_fless12 e FINALE per la rotazione NOTARE CHE E' PRESENTE ANCHE K_A
		public MatrixManager.MatrixBase K22_SlidFless12 { get { return _k22_SlidFless12; } set { _k22_SlidFless12 = value; } }

		//matrice che collega dU con U_int_ass and U_int_tors NOTARE CHE E' PRESENTE ANCHE K_A
		public MatrixManager.MatrixBase K22_SlidOpTor { get { return _k22_SlidOpTor; } set { _k22_SlidOpTor = value; } }

		//matrice che collega F con U_int_fless12 e FINALE per la rotazione
		public MatrixManager.MatrixBase K12_SlidFless12 { get { return _k12_SlidFless12; } set { _k12_SlidFless12 = value; } }

        #endregion K


        public double[] dU_int_fless12
        {
            get { return _du_int_fless12; }
            set { _du_int_fless12 = value; }
        }

		public double[] dU_int_fless13
		{
			get { return _du_int_fless13; }
			set { _du_int_fless13 = value; }
		}


		public double[] dU_int_ass
		{
			get { return _du_int_ass; }
			set { _du_int_ass = value; }
		}

		public double[] dU_int_tors
		{
			get { return _du_int_tors; }
			set { _du_int_tors = value; }
		}




		//FINE variabili generate risolvendo il problema
		public double[] U_int_fless12
		{
			get { return _u_int_fless12; }
			set { _u_int_fless12 = value; }
		}

		public double[] U_int_fless13
		{
			get { return _u_int_fless13; }
			set { _u_int_fless13 = value; }
		}


		public double[] U_int_ass
		{
			get { return _u_int_ass; }
			set { _u_int_ass = value; }
		}

		public double[] U_int_tors
		{
			get { return _u_int_tors; }
			set { _u_int_tors = value; }
		}

		/// <summary>
		/// Counts interaction slots as the length of the axial array, so U_int_ass must be assigned
		/// first or the call throws on null.
		/// </summary>
		public int Num_FrameInteractionState() { return U_int_ass.Length; }

        //DEFINIZIONE DI  U   dU  Ai  (e modal o variazioni)
		public double[] K_A
		{
			get { return _k.A; }
			set { _k.A = value; }
		}



		public double[] F   {  get { return _f; }  set { _f = value; }	}
		public MatrixManager.Vector getF()  {  return new MatrixManager.Vector(_f);	}
		public MatrixManager.Vector getU() {
			return new MatrixManager.Vector(_u);
		}
		public MatrixManager.Vector getdF() { return new MatrixManager.Vector(_df); }
		public MatrixManager.Vector getdU()
		{
			MatrixManager.Vector v = new MatrixManager.Vector(_dU);
			return v;
		}

		public double[] dF {   get { return _df; }    set { _df = value; }    }

		public double[] Fq
		{ get { return _fq; }    set { _fq = value; }    }


		public double[] Fcommitted
		{ get { return _fcommitted; }    set { _fcommitted = value; }    }

        public double[] Fq_committed
		{ get { return _fq_committed; }    set { _fq_committed = value; }    }

		/// <summary>
		/// Accepts the current step: copies F, Fq and U into their committed arrays and clears dF,
		/// leaving dU as is. The loop runs to F.Length, so every array it touches must be at least
		/// that long.
		/// </summary>
		public void Commit()
		{
			for (int i = 0; i < F.Length; i++)
			{
				dF[i] = 0;
				_fcommitted[i] = _f[i];
				_fq_committed[i] = _fq[i];
				_Ucommited[i] = _u[i];
			}
		}

		/// <summary>
		/// Restores only F and Fq from the last Commit. U, dU and dF keep their current values, so
		/// anything that must also roll back displacements resets them separately.
		/// </summary>
		public void revertToLastCommit()
		{
            for (int i = 0; i < F.Length; i++)
            {
                F[i] = Fcommitted[i];
                Fq[i] = Fq_committed[i];
            }

        }
		/// <summary>
		/// Zeroes U, F, dF, Fq and all committed copies. Unlike SetInitial it also clears
		/// Ucommited. Neither this method nor SetInitial clears dU or the U_int arrays.
		/// </summary>
		public void revertToStart()
		{
			for (int i = 0; i < F.Length; i++)
			{
				dF[i] = 0;
				F[i] = 0;
				_fcommitted[i] = 0;
				Fq[i] = 0;
				_fq_committed[i] = 0;
		
				U[i] = 0;
				_Ucommited[i] = 0;
            }

		}

        #endregion ObjectState

        public FrameState() : base()
        {
            Init();
        }

        /// <summary>
        /// Init runs first so the twelve-entry arrays exist. With setInitial true, SetInitial then
        /// needs the U_int arrays already assigned whenever parent.NI &gt; 0.
        /// </summary>
        public FrameState(Frame parent,bool setInitial = false) : base()
        {
            Init();
            ParentKey = parent.Key;
            if (setInitial)
            {
                SetInitial(parent);
            }
        }

        /// <summary>
        /// U1..U12, F1..F12 and Fq1..Fq12 each map one entry of U, F or Fq, in order, so the
        /// serializer saves the arrays element by element. They read through the public properties,
        /// so a replaced array is the one saved or filled.
        /// </summary>
        [TeltaZo.Serialize("U1", null, true, int.MaxValue, false, 0, false, false, false)]
        double u1
        {
            get { return U[0]; }
            set { U[0] = value; }
        }
        [TeltaZo.Serialize("U2", null, true, int.MaxValue, false, 0, false, false, false)]
        double u2
        {
            get { return U[1]; }
            set { U[1] = value; }
        }
        [TeltaZo.Serialize("U3", null, true, int.MaxValue, false, 0, false, false, false)]
        double u3
        {
            get { return U[2]; }
            set { U[2] = value; }
        }
        [TeltaZo.Serialize("U4", null, true, int.MaxValue, false, 0, false, false, false)]
        double u4
        {
            get { return U[3]; }
            set { U[3] = value; }
        }
        [TeltaZo.Serialize("U5", null, true, int.MaxValue, false, 0, false, false, false)]
        double u5
        {
            get { return U[4]; }
            set { U[4] = value; }
        }
        [TeltaZo.Serialize("U6", null, true, int.MaxValue, false, 0, false, false, false)]
        double u6
        {
            get { return U[5]; }
            set { U[5] = value; }
        }
        [TeltaZo.Serialize("U7", null, true, int.MaxValue, false, 0, false, false, false)]
        double u7
        {
            get { return U[6]; }
            set { U[6] = value; }
        }
        [TeltaZo.Serialize("U8", null, true, int.MaxValue, false, 0, false, false, false)]
        double u8
        {
            get { return U[7]; }
            set { U[7] = value; }
        }
        [TeltaZo.Serialize("U9", null, true, int.MaxValue, false, 0, false, false, false)]
        double u9
        {
            get { return U[8]; }
            set { U[8] = value; }
        }
        [TeltaZo.Serialize("U10", null, true, int.MaxValue, false, 0, false, false, false)]
        double u10
        {
            get { return U[9]; }
            set { U[9] = value; }
        }
        [TeltaZo.Serialize("U11", null, true, int.MaxValue, false, 0, false, false, false)]
        double u11
        {
            get { return U[10]; }
            set { U[10] = value; }
        }
        [TeltaZo.Serialize("U12", null, true, int.MaxValue, false, 0, false, false, false)]
        double u12
        {
            get { return U[11]; }
            set { U[11] = value; }
        }

        [TeltaZo.Serialize("F1", null, true, int.MaxValue, false, 0, false, false, false)]
        double f1
        {
            get { return F[0]; }
            set { F[0] = value; }
        }
        [TeltaZo.Serialize("F2", null, true, int.MaxValue, false, 0, false, false, false)]
        double f2
        {
            get { return F[1]; }
            set { F[1] = value; }
        }
        [TeltaZo.Serialize("F3", null, true, int.MaxValue, false, 0, false, false, false)]
        double f3
        {
            get { return F[2]; }
            set { F[2] = value; }
        }
        [TeltaZo.Serialize("F4", null, true, int.MaxValue, false, 0, false, false, false)]
        double f4
        {
            get { return F[3]; }
            set { F[3] = value; }
        }
        [TeltaZo.Serialize("F5", null, true, int.MaxValue, false, 0, false, false, false)]
        double f5
        {
            get { return F[4]; }
            set { F[4] = value; }
        }
        [TeltaZo.Serialize("F6", null, true, int.MaxValue, false, 0, false, false, false)]
        double f6
        {
            get { return F[5]; }
            set { F[5] = value; }
        }
        [TeltaZo.Serialize("F7", null, true, int.MaxValue, false, 0, false, false, false)]
        double f7
        {
            get { return F[6]; }
            set { F[6] = value; }
        }
        [TeltaZo.Serialize("F8", null, true, int.MaxValue, false, 0, false, false, false)]
        double f8
        {
            get { return F[7]; }
            set { F[7] = value; }
        }
        [TeltaZo.Serialize("F9", null, true, int.MaxValue, false, 0, false, false, false)]
        double f9
        {
            get { return F[8]; }
            set { F[8] = value; }
        }
        [TeltaZo.Serialize("F10", null, true, int.MaxValue, false, 0, false, false, false)]
        double f10
        {
            get { return F[9]; }
            set { F[9] = value; }
        }
        [TeltaZo.Serialize("F11", null, true, int.MaxValue, false, 0, false, false, false)]
        double f11
        {
            get { return F[10]; }
            set { F[10] = value; }
        }
        [TeltaZo.Serialize("F12", null, true, int.MaxValue, false, 0, false, false, false)]
        double f12
        {
            get { return F[11]; }
            set { F[11] = value; }
        }

        /// <summary>
        /// Only the current Fq is saved; Fq_committed, like Fcommitted and Ucommited, has no
        /// Serialize wrapper.
        /// </summary>
        [TeltaZo.Serialize("Fq1", null, true, int.MaxValue, false, 0, false, false, false)]
        double fq1
        {
            get { return Fq[0]; }
            set { Fq[0] = value; }
        }
        [TeltaZo.Serialize("Fq2", null, true, int.MaxValue, false, 0, false, false, false)]
        double fq2
        {
            get { return Fq[1]; }
            set { Fq[1] = value; }
        }
        [TeltaZo.Serialize("Fq3", null, true, int.MaxValue, false, 0, false, false, false)]
        double fq3
        {
            get { return Fq[2]; }
            set { Fq[2] = value; }
        }
        [TeltaZo.Serialize("Fq4", null, true, int.MaxValue, false, 0, false, false, false)]
        double fq4
        {
            get { return Fq[3]; }
            set { Fq[3] = value; }
        }
        [TeltaZo.Serialize("Fq5", null, true, int.MaxValue, false, 0, false, false, false)]
        double fq5
        {
            get { return Fq[4]; }
            set { Fq[4] = value; }
        }
        [TeltaZo.Serialize("Fq6", null, true, int.MaxValue, false, 0, false, false, false)]
        double fq6
        {
            get { return Fq[5]; }
            set { Fq[5] = value; }
        }
        [TeltaZo.Serialize("Fq7", null, true, int.MaxValue, false, 0, false, false, false)]
        double fq7
        {
            get { return Fq[6]; }
            set { Fq[6] = value; }
        }
        [TeltaZo.Serialize("Fq8", null, true, int.MaxValue, false, 0, false, false, false)]
        double fq8
        {
            get { return Fq[7]; }
            set { Fq[7] = value; }
        }
        [TeltaZo.Serialize("Fq9", null, true, int.MaxValue, false, 0, false, false, false)]
        double fq9
        {
            get { return Fq[8]; }
            set { Fq[8] = value; }
        }
        [TeltaZo.Serialize("Fq10", null, true, int.MaxValue, false, 0, false, false, false)]
        double fq10
        {
            get { return Fq[9]; }
            set { Fq[9] = value; }
        }
        [TeltaZo.Serialize("Fq11", null, true, int.MaxValue, false, 0, false, false, false)]
        double fq11
        {
            get { return Fq[10]; }
            set { Fq[10] = value; }
        }
        [TeltaZo.Serialize("Fq12", null, true, int.MaxValue, false, 0, false, false, false)]
        double fq12
        {
            get { return Fq[11]; }
            set { Fq[11] = value; }
        }

        /// <summary>
        /// Replaces K, dU, U and F with fresh zeroed arrays and allocates LocalRotations. dF, Fq
        /// and the committed arrays keep the ones from their field initializers, and the U_int
        /// arrays are not allocated here.
        /// </summary>
        public void Init()
        {
            _k = new MatrixManager.MatrixBase(true,12, 12);
            _dU = new double[12];
            _u = new double[12];
            _f = new double[12];
            LocalRotations = new double[6];
        }

        /// <summary>
        /// Zeroes U, dF, F, Fq and the committed force copies, but not Ucommited or dU. When f.NI
        /// &gt; 0 it also zeroes 2*(NSections-1) flexural entries and NSections-1 axial and
        /// torsional entries; for example, NSections 4 gives 6 and 3.
        /// </summary>
        public void SetInitial(Frame f)
        {   for (int i = 0; i < 12; i++)
            {
                _u[i] = 0;
                _df[i] = 0;
                _f[i] = 0;
                _fcommitted[i] =0;
                _fq[i] =0;
                _fq_committed[i]=0;

            }
            // With NI of zero the internal arrays are skipped entirely, so they may stay null for
            // such Frames.
            if (f.NI > 0)
            {
                for (int i = 0; i < 2 * (f.NSections - 1); i++)
                {
                    U_int_fless12[i] = 0;
                    U_int_fless13[i] = 0;
                }
                for (int i = 0; i < (f.NSections-1) ; i++)
                {

                    U_int_ass[i] = 0;
                    U_int_tors[i] = 0;
                }
            }
        }

        /// <summary>
        /// Gathers the twelve local increments from the global solution. Each local DOF i has N
        /// (global DOF, coefficient) pairs in f.Aff[i], and dU[i] is the sum of LS.GetX values
        /// times coefficients. Read_Gdl is one-based, hence the -1. Example: Aff[0] with pairs (5,
        /// 1.0) and (9, 0.5) gives dU[0] = X[4] + 0.5*X[8]; with N = 0, dU[0] stays 0. LS must
        /// already hold its result.
        /// </summary>
        public  void Compute_du(Frame f,  MatrixManager.LinearSystem  LS)
        {			
            for (int i = 0; i < 12; i++)
            {				
                // Reset before summing, otherwise the previous increment would be added to.
                dU[i] = 0;
                for (int j = 0; j < f.Aff[i].N; j++)
                {
                    dU[i] += LS.GetX(f.Aff[i].Read_Gdl(j)-1) * f.Aff[i].Read_Alfa(j);	
                }			
            }
		}
        /// <summary>
        /// Clears dU only; U, the forces and the committed copies are unchanged.
        /// </summary>
        public void SetdUZero()
        {
            for (int i = 0; i < dU.Length; i++)
            {
                dU[i] = 0;
            }
		}
	}
}
