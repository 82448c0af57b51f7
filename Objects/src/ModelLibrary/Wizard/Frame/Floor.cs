/*
 * Holds the settings of one floor: its length, the beam, column and slab names, their template
 * keys, and whether it has a slab. Every property is tagged SavedToDb("dbo.Floor") and Serialize
 * under its own name. Only Key also carries IndexDb(true).
 */
using TeltaZo;


using UtilityLibrary.Tipi;


namespace ModelLibrary.Wizard.Frame
{
	public class Floor
	{
		int _key;
		/// <summary>
		/// Neither constructor sets Key, so it stays 0 until assigned.
		/// </summary>
		[SavedToDb("dbo.Floor")]
		[IndexDb(true)]
		[Serialize("Key")]
		public int Key
		{
			get { return _key; }
			set { _key = value; }
		}

		float _Length;
		[SavedToDb("dbo.Floor")]
		[Serialize("Length")]
		public float Length
		{
			get { return _Length; }
			set { _Length = value; }
		}

		string _BeamName;
		[SavedToDb("dbo.Floor")]
		[Serialize("BeamName")]
		public string BeamName
		{
			get { return _BeamName; }
			set { _BeamName = value; }
		}

		string _ColumnName;
		[SavedToDb("dbo.Floor")]
		[Serialize("ColumnName")]
		public string ColumnName
		{
			get { return _ColumnName; }
			set { _ColumnName = value; }
		}

		int _beamTemplateKey;
		[SavedToDb("dbo.Floor")]
		[Serialize("BeamTemplateKey")]
		public int BeamTemplateKey
		{
			get { return _beamTemplateKey; }
			set { _beamTemplateKey = value; }
		}

		int _columnTemplateKey;
		[SavedToDb("dbo.Floor")]
		[Serialize("ColumnTemplateKey")]
		public int ColumnTemplateKey
		{
			get { return _columnTemplateKey; }
			set { _columnTemplateKey = value; }
		}

		string _SlabName;
		[SavedToDb("dbo.Floor")]
		[Serialize("SlabName")]
		public string SlabName
		{
			get { return _SlabName; }
			set { _SlabName = value; }
		}

		int _SlabTemplateKey;
		[SavedToDb("dbo.Floor")]
		[Serialize("SlabTemplateKey")]
		public int SlabTemplateKey
		{
			get { return _SlabTemplateKey; }
			set { _SlabTemplateKey = value; }
		}


		bool _hasSlab;
		[SavedToDb("dbo.Floor")]
		[Serialize("HasSlab")]
		public bool HasSlab
		{
			get { return _hasSlab; }
			set { _hasSlab = value; }
		}


		/// <summary>
		/// Sets a length of 3, placeholder beam and column names, slab name "None" and no slab. All
		/// three template keys stay 0 here, while the other constructor defaults the slab template
		/// key to -1.
		/// </summary>
		public Floor()
		{
			_Length = 3;
			_BeamName = "BeamName";
			_ColumnName = "ColumnName";
			_SlabName = "None";
			_hasSlab = false;
		}

		/// <summary>
		/// Called with only the first five arguments, the floor gets slab template key -1, slab
		/// name "None" and HasSlab false. HasSlab is stored as given and is not derived from s or
		/// slabTemplateKey.
		/// </summary>
		public Floor(float L, string b, string c, int beamTemplateKey,int columnTemplateKey, int slabTemplateKey = -1, string s = "None", bool hasSlab = false)
		{
			_Length = L;
			_BeamName = b;
			_ColumnName = c;
			_SlabName = s;
			_beamTemplateKey = beamTemplateKey;
			_columnTemplateKey = columnTemplateKey;
			_SlabTemplateKey = slabTemplateKey;
			_hasSlab = hasSlab;
		}
	}
}
