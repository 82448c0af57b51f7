/*
 * Two record types hold integer triples (ParentKey, Key, Value) that attributes map to the tables
 * dbo.SolidNodeKeysSup and dbo.SolidNodeKeysInf. The two classes have the same shape and differ
 * only in the table name their attributes carry. ParentKey and Key are both marked as index
 * columns, while Value is stored but not indexed. All three are mandatory for serialization.
 */
namespace Objects {
	using Microsoft.Xna.Framework;
	using MatrixManager;
	using UtilityLibrary.Tipi;
	using EventLoggerAndDebug;
	using ModelManagement.ComputationalElementsOperations;
	using ModelLibrary;
	using TeltaZo;

	public class SolidNodeKeysSupDBclass {
		// dati di default per la serializzazione su DB
		private int _ParentKey = Deserializer.DefaultPropertyIntValue;
		/// <summary>
		/// Each field starts at Deserializer.DefaultPropertyIntValue, so a property that is never
		/// assigned still carries that default when the object is saved.
		/// </summary>
		private int _Key = Deserializer.DefaultPropertyIntValue;
		private int _Value = Deserializer.DefaultPropertyIntValue;
		#region Proprerties
		[SavedToDbAttribute("dbo.SolidNodeKeysSup")]
		[IndexDbAttribute(true)]
		[Serialize("ParentKey", IsMandatory = true)]
		public int ParentKey {
			get {
				return this._ParentKey;
			}
			set {
				this._ParentKey = value;
			}
		}

		[SavedToDbAttribute("dbo.SolidNodeKeysSup")]
		[IndexDbAttribute(true)]
		[Serialize("Key", IsMandatory = true)]
		public int Key {
			get {
				return this._Key;
			}
			set {
				this._Key = value;
			}
		}

		[SavedToDbAttribute("dbo.SolidNodeKeysSup")]
		[Serialize("Value", IsMandatory = true)]
		public int Value {
			get {
				return this._Value;
			}
			set {
				this._Value = value;
			}
		}
		#endregion
	}
	/// <summary>
	/// Same layout as SolidNodeKeysSupDBclass; only the table named in the attributes differs, so a
	/// column added to one class does not appear in the other table unless it is added here too.
	/// </summary>
	public class SolidNodeKeysInfDBclass {
		// dati di default per la serializzazione su DB
		private int _ParentKey = Deserializer.DefaultPropertyIntValue;
		private int _Key = Deserializer.DefaultPropertyIntValue;
		private int _Value = Deserializer.DefaultPropertyIntValue;
		#region Proprerties
		[SavedToDbAttribute("dbo.SolidNodeKeysInf")]
		[IndexDbAttribute(true)]
		[Serialize("ParentKey", IsMandatory = true)]
		public int ParentKey {
			get {
				return this._ParentKey;
			}
			set {
				this._ParentKey = value;
			}
		}

		[SavedToDbAttribute("dbo.SolidNodeKeysInf")]
		[IndexDbAttribute(true)]
		[Serialize("Key", IsMandatory = true)]
		public int Key {
			get {
				return this._Key;
			}
			set {
				this._Key = value;
			}
		}

		[SavedToDbAttribute("dbo.SolidNodeKeysInf")]
		[Serialize("Value", IsMandatory = true)]
		public int Value {
			get {
				return this._Value;
			}
			set {
				this._Value = value;
			}
		}
		#endregion
	}
}
