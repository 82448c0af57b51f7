/*
 * SolidState keeps six doubles in the array U for the element identified by ParentKey. It exposes
 * them to the serializer as the mandatory fields U1 to U6 through private properties that read and
 * write the array by index. The constructors tag the object as ElementTypeEnum.SolidState through
 * Init. SetInitial zeroes the six values, and CopyFrom copies the key and the values from a
 * Solid's Status.
 */
namespace Objects {
	using System;

	using UtilityLibrary.Tipi;
	using TeltaZo;
	
	[Serializable]
	public class SolidState : Objects.ElementStates.BaseObjectStateDBclass {
		# region Dati
		// dati di default per la serializzazione su DB
		private int _parentKey = Deserializer.DefaultPropertyIntValue;

		/// <summary>
		/// Allocated with six slots; the u1–u6 properties, IsValid and CopyFrom all index up to 5,
		/// so assigning U an array shorter than six makes them throw IndexOutOfRangeException.
		/// </summary>
		private double[] _u = new double[6];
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

		/// <summary>
		/// Private, so only the serializer reaches it through the attribute; U1 maps to U[0], and
		/// so on up to U6 at U[5].
		/// </summary>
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
		[Serialize("U3", IsMandatory = true)]
		private double u3 {
			get {
				return this.U[2];
			}
			set {
				this.U[2] = value;
			}
		}
		[Serialize("U4", IsMandatory = true)]
		private double u4 {
			get {
				return this.U[3];
			}
			set {
				this.U[3] = value;
			}
		}
		[Serialize("U5", IsMandatory = true)]
		private double u5 {
			get {
				return this.U[4];
			}
			set {
				this.U[4] = value;
			}
		}
		[Serialize("U6", IsMandatory = true)]
		private double u6 {
			get {
				return this.U[5];
			}
			set {
				this.U[5] = value;
			}
		}
		#endregion // Proprieta
		# region Costruttori
		public SolidState(int parent) {
			this.Init(ElementTypeEnum.SolidState);
			this._parentKey = parent;
		}
		public SolidState() {
			this.Init(ElementTypeEnum.SolidState);
		}
		# endregion // Costruttori
		# region Metodi
		/// <summary>
		/// The &amp;= keeps the loop going after a failure, so all six values are checked, and the
		/// result is true only when each one passes the base IsValid check.
		/// </summary>
		public override bool IsValid() {
			bool ok = true;
			for(int i = 0; i < 6; i++) {
				ok &= this.IsValid(this._u[i]);
			}

			return ok;
		}

		/// <summary>
		/// Only the six values are reset to zero; ParentKey and the array instance are left as they
		/// are.
		/// </summary>
		public void SetInitial(Solid parent) {
			for(int i = 0; i < 6; i++) {
				this._u[i] = 0;
			}
		}

		/// <summary>
		/// Copies element by element into this object's own array, so the two states do not share
		/// one array and later changes to either stay separate.
		/// </summary>
		public void CopyFrom(Solid parent) {
			this._parentKey = parent.Key;
			for(int i = 0; i < 6; i++) {
				this._u[i] = parent.Status._u[i];
			}
		}
		# endregion // Metodi
	}
}
