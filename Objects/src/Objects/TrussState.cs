/*
 * TrussState holds the stiffness K and two displacement values (one per end) for the truss
 * identified by ParentKey. Private U1 and U2 properties expose the array entries to the
 * serializer. SetInitial resets the parent's spring and takes the initial stiffness from it.
 * CopyFrom takes the tangent stiffness and the displacements from another truss. GetK returns the
 * entries of the pattern [K −K; −K K].
 */
namespace Objects {
	using System;
	using Microsoft.Xna.Framework;

	using UtilityLibrary.Tipi;
	using TeltaZo;

	[Serializable]
	public class TrussState : Objects.ElementStates.BaseObjectStateDBclass {
		# region Dati
		// dati di default per la serializzazione su DB
		private int _parentKey = Deserializer.DefaultPropertyIntValue;
		private double _k;
		private double[] _u = new double[2];
		# endregion // Dati
		# region Proprieta
		[IndexDbAttribute(true)]
		[Serialize("ParentKey", IsMandatory = true)]
		public int ParentKey {
			get {
				return this._parentKey;
			}
			set {
				this._parentKey = value;
			}
		}
		public double[] U {
			get {
				return this._u;
			}
			set {
				this._u = value;
			}
		}

		[Serialize("K", IsMandatory = true)]
		public double K {
			get {
				return this._k;
			}
			set {
				this._k = value;
			}
		}

		[Serialize("U1", IsMandatory = true)]
		private double u1 {
			get {
				return this.U[0];
			}
			set {
				this.U[0] = value;
			}
		}
		[Serialize("U2", IsMandatory = true)]
		private double u2 {
			get {
				return this.U[1];
			}
			set {
				this.U[1] = value;
			}
		}
		# endregion // Proprieta
		# region Costruttori
		public TrussState() {
			base.Init(ElementTypeEnum.TrussState);
		}
		public TrussState(int parent) {
			base.Init(ElementTypeEnum.TrussState);
			this._parentKey = parent;
		}
		/// <summary>
		/// t.Spring must already exist, since SetInitial dereferences it.
		/// </summary>
		public TrussState(Truss t) {
			base.Init(ElementTypeEnum.TrussState);
			this._parentKey = t.Key;
			this.SetInitial(t);
		}
		# endregion // Costruttori
		# region Metodi
		public override bool IsValid() {
			bool ok = true;
			ok &= this.IsValid(this._k);
			for(int i = 0; i < 2; i++) {
				ok &= this.IsValid(this._u[i]);
			}

			return ok;
		}

		/// <summary>
		/// K_tang is set before the spring's own SetInitial, so the tangent starts at the elastic
		/// K, and the stored _k is then read after that reset.
		/// </summary>
		public void SetInitial(Truss parent) {
			// commit increments tangent modulus: avoid incorrect incrementing in constructor
			parent.Spring.K_tang = parent.Spring.K;
			// it is necessary to set initial all parameters
			// resisting force far from zero else can signal non-null gdl on isolate element
			parent.Spring.SetInitial();
			this._k = parent.Spring.K;
			this._u[0] = 0;
			this._u[1] = 0;
		}

		/// <summary>
		/// Reads K_tang rather than K, so the copy carries the spring's current tangent.
		/// </summary>
		public void CopyFrom(Truss source) {
			this._k = source.Spring.K_tang;
			this._parentKey = source.Key;
			for(int i = 0; i < 2; i++) {
				this._u[i] = source.Status.U[i];
			}
		}

		/// <summary>
		/// Diagonal entries are positive and off-diagonal ones negative: GetK(0,0,5) = 5 and
		/// GetK(0,1,5) = −5.
		/// </summary>
		public double GetK(int i, int j, double K_sp) {
			if(i == j) {
				return K_sp;
			} // else
			return -K_sp;
		}
		# endregion // Metodi
	}
}
