/*
 * Two small value holders for units: DimensionalFigure carries four float components for length,
 * force, time and angle plus an overall multiplier, and Unit pairs a name with a factor that
 * divides values expressed in the base unit.
 */
namespace  UtilityLibrary.Units
{
    public class DimensionalFigure
    {

        public float Len;
        public float Force;
        public float Time;
        public float Angle;
        public Tipi.OverallMultiplierEnum OverallMultiplier;

        public DimensionalFigure(float l, float f, float t, float angle, Tipi.OverallMultiplierEnum OverallMultiplier_ = Tipi.OverallMultiplierEnum.Unit)
        {
            Len = l;
            Force = f;
            Time = t;
            Angle = angle;
            OverallMultiplier = OverallMultiplier_;
        }

        /// <summary>
        /// Uses exact float equality on the four components; OverallMultiplier is left out, so
        /// figures differing only in multiplier compare equal. The non-short-circuit &amp;
        /// evaluates every comparison but gives the same result as &amp;&amp;.
        /// </summary>
        public bool IsEqual( DimensionalFigure df )
        {
            if (Len == df.Len & Time == df.Time & Force == df.Force & Angle == df.Angle)
                return true;
            else
                return false;
        }
    }
    public class Unit
    {
        private string _name;
        private float _baseFactor;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public float BaseFactor
        {
            get { return _baseFactor; }
            set { _baseFactor = value; }
        }

        public Unit(string Name, float BaseFactor)
        {
            _name = Name;
            _baseFactor = BaseFactor;
        }

        /// <summary>
        /// Divides by the base factor. Example: a value of 2500 with a factor of 1000 gives 2.5.
        /// </summary>
        public float ConvertValueFromBaseValue(float value)
        {
            return value / _baseFactor;
        }
    }
}
