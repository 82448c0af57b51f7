/*
 * Describes one layer by a lower and upper height, Zmin and Zmax, and a Gamma value; the
 * parameterless constructor chains to the full one with all three set to zero.
 */
namespace CommonObject
{
    public class filling
    {
        private float _zmin;
        private float _zmax;
        private float _gamma;

        public float Zmax
        {
            get { return _zmax; }
            set { _zmax = value; }
        }
        public float Zmin
        {
            get { return _zmin; }
            set { _zmin = value; }
        }

        public float Gamma
        {
            get { return _gamma; }
            set { _gamma = value; }
        }

        /// <summary>
        /// Arguments are stored as given, with no ordering check between Zmin and Zmax.
        /// </summary>
        public filling(float Zmin, float Zmax, float Gamma)
        {
            this._zmin = Zmin;
            this._zmax = Zmax;
            this._gamma = Gamma;
        }

        public filling() : this(0, 0, 0)
        {

        }    
    }
}
