/*
 * SpanX and SpanY are two identical classes, each holding a Key and a float Length, tagged for
 * "dbo.SpanX" and "dbo.SpanY" respectively.
 */
using TeltaZo;



using UtilityLibrary.Tipi;




namespace ModelLibrary.Wizard.Frame
{
	public class SpanX
	{
		int _key;
		[SavedToDb("dbo.SpanX")]
		[IndexDb(true)]
		[Serialize("Key")]
		public int Key
		{
			get { return _key; }
			set { _key = value; }
		}

		/// <summary>
		/// The backing field is named _abscissa but is exposed and serialized as "Length".
		/// </summary>
		float _abscissa;
		[SavedToDb("dbo.SpanX")]
		[Serialize("Length")]
		public float Length
		{
			get { return _abscissa; }
			set { _abscissa = value; }
		}

		/// <summary>
		/// Leaves Key and Length at 0.
		/// </summary>
		public SpanX()
		{

		}

		public SpanX(float abscissa)
		{
			_abscissa = abscissa;
		}
	}

	public class SpanY
	{
		int _key;
		[SavedToDb("dbo.SpanY")]
		[IndexDb(true)]
		[Serialize("Key")]
		public int Key
		{
			get { return _key; }
			set { _key = value; }
		}

		float _abscissa;
		[SavedToDb("dbo.SpanY")]
		[Serialize("Length")]
		public float Length
		{
			get { return _abscissa; }
			set { _abscissa = value; }
		}

		public SpanY()
		{

		}

		public SpanY(float abscissa)
		{
			_abscissa = abscissa;
		}
	}

}
